/*
 * Shared static two-component positions for tutorial characters, with a left and a right variant
 * of each.
 */
using UnityEngine;

public class TutorialConsts
{
    public static Vector2 m_DefCharPosLeft = new Vector2(0.2f, 0);
    public static Vector2 m_DefCharPosRight = new Vector2(0.8f, 0);
    public static Vector2 m_FairyPosLeft = new Vector2(0.2f, 0.2f);
    public static Vector2 m_FairyPosRight = new Vector2(0.8f, 0.2f);
}
