/*
 * Keeps the client's resource counters in step with the server for requests whose replies report
 * resource totals. The constructor snapshots local magic, crystals, unics, rocket energy and
 * editor energy, but only when the player is on their own planet; otherwise the snapshot stays
 * zero. When the reply arrives, CheckResponce turns each reported total into a delta against that
 * snapshot and applies the delta to local state. It then hands all deltas to the manager's
 * ApplyResourcesChangeForAllRequests, which takes the same arguments as ChangeResources.
 */
using DorsaLor.Quests;
using SimpleJSONExt;
using UnityEngine;

namespace DorsaLor.Network.Request.Planet
{
    public class ResourcesBasedRequest : PlanetWithCharIdBaseRequest
    {
        private int m_Unics;
        private int m_Magic;
        private int m_Crystals;
        private float m_Energy;
        /// <summary>
        /// This is never set here. It stays zero unless a subclass assigns it or ChangeResources
        /// moves it, so in that case a resources reply counts in full as the delta.
        /// </summary>
        protected int m_Resources;
        private int m_EditorEnergy;

        public ResourcesBasedRequest(BaseRequest.EventCallback callback) : base(callback)
        {
            GameManager manager = GameManager.GetGameManager();
            BuildingManager buildingManager = manager.m_BuildingManager;
            if (manager.IsOnMyPlanet())
            {
                if (manager.m_LandLord != null)
                {
                    m_Crystals = manager.m_LandLord.Crystals;
                    m_Magic = manager.m_LandLord.Magic;
                    m_Unics = manager.m_LandLord.Unics;
                }

                if (buildingManager.m_Rocket != null)
                {
                    m_Energy = buildingManager.m_Rocket.m_StorageResources;
                }
                
                if (manager.m_LandLord != null)
                {
                    m_EditorEnergy = manager.m_LandLord.EditorEnergy;
                }
            }
        }

        /// <summary>
        /// Shifts the snapshot by deltas already applied elsewhere, so the next reply is compared
        /// against a baseline that includes them. For example, a magic snapshot of 100 plus a
        /// deltaMagic of 20 gives 120.
        /// </summary>
        public virtual void ChangeResources(int deltaMagic, int deltaCrystals, float deltaEnergy, 
                                            int deltaResources, int deltUnics, ushort id, int deltaEditorEnergy)
        {
            m_Unics += deltUnics;
            m_Magic += deltaMagic;
            m_Crystals += deltaCrystals;
            m_Energy += deltaEnergy;
            m_EditorEnergy += deltaEditorEnergy;
            m_Resources += deltaResources;
        }

        public override void CheckResponce(RequestManager manager)
        {
            GameManager gameManager = GameManager.GetGameManager();
            BuildingManager buildingManager = gameManager.m_BuildingManager;
            int deltaMagic = 0;
            int deltaCrystals = 0;
            float deltaEnergy = 0.0f;
            int deltaResources = 0;
            int deltaUnics = 0;
            int deltaEditorEnergy = 0;

            if (m_Responce.ContainsKey("magic"))
            {
                // Applies the difference from the snapshot instead of the total, so local changes
                // made after the snapshot survive. For example, with a snapshot of 100, a reply of
                // 130 and a current local value of 110, the local value becomes 140.
                deltaMagic = ((JSONNode)m_Responce["magic"]).AsInt - m_Magic;
                if (gameManager.m_LandLord != null)
                {
                    gameManager.m_LandLord.AddMagic(deltaMagic);
                }
            }

            if (m_Responce.ContainsKey("Unics"))
            {
                deltaUnics = ((JSONNode)m_Responce["Unics"]).AsInt - m_Unics;
                if (gameManager.m_LandLord != null)
                {
                    gameManager.m_LandLord.AddUnics(deltaUnics);
                }
            }

            if (m_Responce.ContainsKey("Crystals"))
            {
                deltaCrystals = ((JSONNode)m_Responce["Crystals"]).AsInt - m_Crystals;
                gameManager.m_LandLord.AddCrystals(deltaCrystals);
            }

            if (m_Responce.ContainsKey("energy"))
            {
                deltaEnergy = ((JSONNode)m_Responce["energy"]).AsFloat - m_Energy;
                if (buildingManager.m_Rocket != null)
                {
                    buildingManager.m_Rocket.m_StorageResources += deltaEnergy;
                }
            }

            if (m_Responce.ContainsKey("editor_energy"))
            {
                deltaEditorEnergy = ((JSONNode)m_Responce["editor_energy"]).AsInt - m_EditorEnergy;
                gameManager.m_LandLord.AddEditorEnergy(deltaEditorEnergy);
            }

            // The resources delta is only forwarded to the manager; no local counter is updated
            // for it.
            if (m_Responce.ContainsKey("resources"))
            {
                deltaResources = ((JSONNode)m_Responce["resources"]).AsInt - m_Resources;
            }

            // The manager is called only when at least one counter moved, and the id argument is
            // passed as zero.
            if (deltaMagic != 0 || deltaCrystals != 0 || deltaEnergy != 0.0f || deltaResources != 0 || deltaUnics != 0 || deltaEditorEnergy != 0)
                manager.ApplyResourcesChangeForAllRequests(deltaMagic, deltaCrystals, deltaEnergy, deltaResources, deltaUnics, 0, deltaEditorEnergy);

            // Base handling runs only after the local resources have been updated.
            base.CheckResponce(manager);
        }
    }
}
