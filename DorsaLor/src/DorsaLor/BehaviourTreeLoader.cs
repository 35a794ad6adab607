/*
 * Part of the AI tree loader, which implements the loader and node factory interfaces; its
 * constructor does nothing.
 */
using UnityEngine;
using SimpleJSONExt;
namespace DorsaLor
{
    namespace AI
    {
        public partial class BehaviourTreeLoader : IBehaviourTreeLoader, INodeFactory
        {
            #region Public Methods

            public BehaviourTreeLoader()
            {

            }

            #endregion
                    
        }
    }
}
