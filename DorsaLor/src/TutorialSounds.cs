/*
 * Holds tutorial voice, music and voice-over clip references assigned in the inspector; it has no
 * behaviour of its own.
 */
using UnityEngine;

public class TutorialSounds : MonoBehaviour {
	
	public AudioClip m_Tut_Def_1_F;
	public AudioClip m_Tut_Def_2_E;
	public AudioClip m_Tut_Def_3_F;
	public AudioClip m_Tut_Def_4_E;
	public AudioClip m_Tut_Def_5_E;
	public AudioClip m_Tut_Def_6_E;
	public AudioClip m_Tut_Def_7_E;
	public AudioClip m_Tut_Def_8_E;
	public AudioClip m_Tut_Def_9_F;
	public AudioClip m_Tut_Def_10_F;

	public AudioClip m_Music_1;
	public AudioClip m_Music_2;
	public AudioClip m_Music_3;

	public AudioClip m_BaronVoice;
}
