/*
 * Holds a player's two ratings, R and HR, along with the win/loss streak, strike count and shield
 * end time, and reads and writes them as JSON. CalculateDeltaRating computes Elo-style changes
 * after a match and also advances the streak. UpdateRaiting then applies those changes.
 */
using SimpleJSONExt;
using UnityEngine;

public class Rating
{
    public float m_R;
    public float m_HR;
    /// <summary>
    /// Positive values count consecutive wins; negative values count consecutive losses.
    /// </summary>
    public int m_Streak;
    public int m_Strike;
    public long m_ShieldEnd;

    /// <summary>
    /// m_M scales how far each rating is pulled toward the other. m_P and m_Q cap that pull at a
    /// fraction of the R and HR change.
    /// </summary>
    const float m_M = 0.1f;
    const float m_Q = 0.5f;
    const float m_P = 0.5f;
    public const int RanAwayRatingPenalty = 50;

    public Rating(Rating original)
    {
        m_R = original.m_R;
        m_HR = original.m_HR;
        m_Streak = original.m_Streak;
        m_Strike = original.m_Strike;
        m_ShieldEnd = original.m_ShieldEnd;
    }

    public Rating()
    {
        m_R = m_HR = 0;
        m_Streak = 0;
    }

    public Rating(float r, float hr, int streak)
    {
        m_R = r;
        m_HR = hr;
        m_Streak = streak;
    }

    public Rating(JSONNode json)
    {
        m_R = json["R"].AsFloat;
        m_HR = json["HR"].AsFloat;
        m_Streak = json["streak"].AsInt;
        m_Strike = json["strike"].AsInt;
        m_ShieldEnd = json["shieldEnd"].AsLong;
    }

    public static JSONClass GetDeffaultValue()
    {
        var jsonRaiting = new JSONClass();
        jsonRaiting["R"].AsFloat = 0f;
        jsonRaiting["HR"].AsFloat = 0f;
        jsonRaiting["streak"].AsInt = 0;
        jsonRaiting["strike"].AsInt = 0;
        return jsonRaiting;
    }


    /// <summary>
    /// K falls as m_R rises: below 600 gives 100, 600–1199 gives 50, 1200–1799 gives 30,
    /// 1800–2399 gives 15, then 10.
    /// </summary>
    float GetKoeff()
    {
        if (m_R < 600)
            return 100;
        if (m_R < 1200)
            return 50;
        if (m_R < 1800)
            return 30;
        if (m_R < 2400)
            return 15;
        return 10;
    }

    /// <summary>
    /// The expected score is 1/(1+10^((opponent-own)/400)). Example: R=HR=1000, opponent 1000, a
    /// win from streak 0. The streak becomes 1, expected is 0.5 and K is 50, so deltaR=50*0.5=25
    /// with no pull, since R equals HR. deltaHR is also 25 with a streak factor of 1. m_Streak
    /// changes even though only deltas are returned.
    /// </summary>
    public void CalculateDeltaRating(float opponentR, bool won, out float deltaR, out float deltaHR, bool disconnected = false, float koeff = 1.0f)
    {
        var deltaOogRaiting = 1 / (1 + Mathf.Pow(10, (opponentR - m_R) / 400.0f));
        var deltaOogHRaiting = 1 / (1 + Mathf.Pow(10, (opponentR - m_HR) / 400.0f));
        int wonInt = 0;

        // The streak is updated first because the HR change depends on it.
        if (won)
        {
            if (m_Streak >= 0)
            {
                m_Streak += 1;
            }
            else
            {
                m_Streak = 1;
            }
            wonInt = 1;
        }
        else
        {
            if (m_Streak <= 0)
            {
                m_Streak -= 1;
            }
            else
            {
                m_Streak = -1;
            }
        }

        var K = GetKoeff();
        deltaR = K * (wonInt - deltaOogRaiting);
        float maxCoeff = Mathf.Abs(deltaR) * m_P;
        var deltaR_hrR = Mathf.Clamp((m_HR - m_R) * m_M, -maxCoeff, maxCoeff);
        // A disconnected winner gains nothing from the formula; a disconnected loser's change is
        // doubled.
        var disconnectedCoeff = disconnected ? (won ? 0 : 2) : 1;
        // The streak factor is 1+(|streak|-1)*0.5, so at a streak of 3 in either direction the HR
        // change is doubled.
        deltaHR = K * (wonInt - deltaOogHRaiting) * (1f + (Mathf.Abs(m_Streak) - 1) * 0.5f);
        float maxCoeff2 = Mathf.Abs(deltaHR) * m_Q;
        var deltaR_Rhr = Mathf.Clamp((m_R - m_HR) * m_M, -maxCoeff2, maxCoeff2);
        deltaR = Mathf.Clamp(deltaR + deltaR_hrR, -K, K) * disconnectedCoeff * koeff;
        deltaHR = Mathf.Clamp(deltaHR + deltaR_Rhr, -100, 100) * disconnectedCoeff * koeff;

        // Magnitudes under 1 are replaced by Mathf.Sign, so a change is never smaller than one
        // point.
        if (Mathf.Abs(deltaR) < 1.0f)
            deltaR = Mathf.Sign(deltaR);
        if (Mathf.Abs(deltaHR) < 1.0f)
            deltaHR = Mathf.Sign(deltaHR);

        var newR = m_R + deltaR;
        var newHR = m_HR + deltaHR;

        // Ratings stop at 0, and the deltas are recomputed to report the change actually applied.
        if (newR < 0)
            newR = 0;
        if (newHR < 0)
            newHR = 0;
        deltaR = newR - m_R;
        deltaHR = newHR - m_HR;
    }

    /// <summary>
    /// Only keys that are present overwrite fields; null leaves everything unchanged.
    /// </summary>
    public void Update(JSONClass rating)
    {
        if (rating == null)
            return;
        if (rating.ContainsKey("R"))
            m_R = rating["R"].AsFloat;
        if (rating.ContainsKey("HR"))
            m_HR = rating["HR"].AsFloat;
        if (rating.ContainsKey("strike"))
            m_Strike = rating["strike"].AsInt;
        if (rating.ContainsKey("streak"))
            m_Streak = rating["streak"].AsInt;
        if (rating.ContainsKey("shieldEnd"))
            m_ShieldEnd = rating["shieldEnd"].AsLong;
    }

    public void UpdateRaiting(float opponentR, bool won, bool disconnected = false, float koeff = 1.0f)
    {
        float deltaR = 0;
        float deltaHR = 0;
        CalculateDeltaRating(opponentR, won, out deltaR, out deltaHR, disconnected, koeff);
        m_R += deltaR;
        m_HR += deltaHR;
    }

    public void DecreaseRatingBecauseOfRanAway()
    {
        // Both ratings lose RanAwayRatingPenalty points but stop at 0.
        m_R = Mathf.Max(0f, m_R - RanAwayRatingPenalty);
        m_HR = Mathf.Max(0f, m_HR - RanAwayRatingPenalty);
    }

    /// <summary>
    /// Writes R, HR, streak and strike; shieldEnd is not included.
    /// </summary>
    public JSONClass GetJson()
    {
        var jsonRaiting = new JSONClass();
        jsonRaiting["R"].AsFloat = m_R;
        jsonRaiting["HR"].AsFloat = m_HR;
        jsonRaiting["streak"].AsInt = m_Streak;
        jsonRaiting["strike"].AsInt = m_Strike;
        return jsonRaiting;
    }
}
