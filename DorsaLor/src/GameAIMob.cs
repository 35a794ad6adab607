/*
 * Gives an ordinary mob a rule for choosing a new target when its current one is forgotten.
 */
using UnityEngine;

public class GameAIMob : GameAIBase
{
    public override bool InitObject()
    {
        if (!base.InitObject())
            return false;

        AddTargetForgetListener(TargetForget);

        return true;
    }

    /// <summary>
    /// Drops remembered enemies that share this mob's tag, iterating backwards so RemoveAt skips
    /// nothing, then chooses among those the game manager still counts as enemies. A favourite aim
    /// beats any non-favourite, so a favourite at 20 units wins over a non-favourite at 5. Between
    /// equals, the smaller squared distance wins, and SetTarget gets null if none qualify.
    /// </summary>
    void TargetForget()
    {
        if (m_AllYourEnemies == null || m_AllYourEnemies.Count == 0)
            return;

        EnemyAggro finalEnemy = null;
        float minDistance = 1000;

        for (int i = m_AllYourEnemies.Count - 1; i >= 0; --i)
        {
            if (m_AllYourEnemies[i].Enemy.mobTag == this.mobTag)
                m_AllYourEnemies.RemoveAt(i);
        }
        m_IsFavorite = false;

        bool isFav = false;
        foreach (var enemy in m_AllYourEnemies)
        {
            if (!m_MyGameManager.IsMyEnemy(this, enemy.Enemy))
                continue;

            isFav = IsFavoriteAim(enemy.Enemy);
            if (finalEnemy == null) {
                m_IsFavorite = isFav;
                finalEnemy = enemy;
                minDistance = (finalEnemy.Enemy.GetLocalPosition() - GetLocalPosition()).sqrMagnitude;
            }
            else
            {
                // Once a favourite is held, non-favourites match neither branch and are skipped.
                if (isFav && !m_IsFavorite) //if this is not fav, then set to it
                {
                    m_IsFavorite = isFav;
                    finalEnemy = enemy;
                    minDistance = (finalEnemy.Enemy.GetLocalPosition() - GetLocalPosition()).sqrMagnitude;
                }
                else if(isFav == m_IsFavorite)
                {
                    float newDeistance = (enemy.Enemy.GetLocalPosition() - GetLocalPosition()).sqrMagnitude;
                    if(newDeistance < minDistance)
                    {
                        finalEnemy = enemy;
                        minDistance = newDeistance;
                    }
                }
            }
        }

        SetTarget(finalEnemy, false);
    }
}
