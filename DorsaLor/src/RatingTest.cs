/*
 * Draws an immediate-mode test form with five text fields. When Calc is pressed, it parses the
 * fields, builds a Rating from the player's rating and HR, updates it against the enemy rating and
 * logs the resulting m_R and m_HR.
 */
using UnityEngine;

public class RatingTest : MonoBehaviour {

    string m_MyRating = "1000";
    string m_MyHRating = "1000";
    string m_EnemyRating = "1000";
    string m_EnemyHRating = "1000";
    string m_Victory = "1";

    void OnGUI() {
        float w = 100f;
        float h = 50f;
        float y = 100f;

        GUI.Label( new Rect(0, y, w, h), "My R: ");
        m_MyRating = GUI.TextField( new Rect(w*1, y, w, h), m_MyRating);
        GUI.Label( new Rect(w*2, y, w, h), "My HR: ");
        m_MyHRating = GUI.TextField( new Rect(w*3, y, w, h), m_MyHRating);
        y += 2*h;
        GUI.Label( new Rect(0, y, w, h), "Enemy R: ");
        m_EnemyRating = GUI.TextField( new Rect(w*1, y, w, h), m_EnemyRating);
        GUI.Label( new Rect(w*2, y, w, h), "Enemy HR: ");
        m_EnemyHRating = GUI.TextField( new Rect(w*3, y, w, h), m_EnemyHRating);
        y += 2*h;
        GUI.Label( new Rect(0, y, w, h), "Victory? ");
        m_Victory = GUI.TextField( new Rect(w*1, y, w, h), m_Victory);

        // A click parses the fields with int.Parse, which throws on any text that is not a whole
        // number. Victory counts only when the field is exactly "1", so "yes" or " 1" count as a
        // loss.
        if(GUI.Button( new Rect(500, 100f, 100, 100), "Calc")) {
            Rating rating = new Rating(int.Parse(m_MyRating), int.Parse(m_MyHRating), 0);
            rating.UpdateRaiting( int.Parse(m_EnemyRating), m_Victory == "1", false, 1f);
            Debug.LogWarning("My Rating = " + rating.m_R + " :HR= " + rating.m_HR);
        }

    }
}
