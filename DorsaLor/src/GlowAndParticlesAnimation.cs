/*
 * Adds no members, so it behaves exactly like ChangingGlowColorAnimation.
 */
using UnityEngine;

public class GlowAndParticlesAnimation : ChangingGlowColorAnimation
{

}
