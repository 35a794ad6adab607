/*
 * Runs a behaviour tree by ticking its root at most once every 0.2 seconds, for as long as the
 * root keeps reporting Running.
 */
using UnityEngine;
using DorsaLor.AI;

namespace DorsaLor
{
   namespace AI
   {
        public sealed class BehaviourTree : IBehaviourTree
        {
            private const float UPDATE_TIME = 0.2f;

            private INode m_Root;
            private float m_Timer;
            private bool m_IsRunning;

            public BehaviourTree(INode root)
            {
                m_Root = root;
                m_Timer = 0.0f;
                m_IsRunning = true;
            }

            public bool IsRunning
            {
                get { return m_IsRunning; }
            }
            public bool Update(float deltaTime, IActor actor)
            {
                if (m_IsRunning)
                {
                    m_Timer -= deltaTime;

                    // The timer starts at 0, so the first update ticks at once. With a null root
                    // the tree stays running but never ticks.
                    if (m_Timer <= 0.0f && m_Root != null)
                    {
                        if (actor.Context.Tracer != null)
                        {
                        }

                        // Once the root returns anything but Running the tree stops for good, and
                        // later updates skip the tick and return false.
                        m_IsRunning = m_Root.Tick(actor) == Result.Running;
                        m_Timer = UPDATE_TIME;
                    }
                }

                return m_IsRunning;
            }
        }
   }
}
