/*
 * Scatters a fixed set of particle clouds around a slowly spinning object and cycles each one
 * between a visible and a hidden phase. Init must run first: it assigns the transform, picks
 * radius and spin speed, spawns the clouds and sets up one shared material. Update then turns the
 * object each frame and counts down every cloud's timer, moving a cloud to a fresh random spot
 * whenever it reappears. DistanceWasChanged fades all clouds at once through the shared material.
 */
using UnityEngine;

public class PlanetClouds : MonoBehaviour
{
    public enum CloudsType
    {
        Close,
        Far
    }


    private const int CloudsCount = 5;

    private const float m_DissapearTime = 25;

    private enum CloudState
    {
        Normal,
        Hidden
    }

    /// <summary>
    /// Cloud is a struct, so Update changes entries through m_Clouds[i] directly; editing a copied
    /// local would not reach the array.
    /// </summary>
    private struct Cloud
    {
        public GameObject m_GameObject;
        public ParticleSystem m_Particles;
        public float m_TimeLeft;
        public CloudState m_State;
    }


    /// <summary>
    /// Seconds a cloud stays visible; a new value is drawn each time it reappears.
    /// </summary>
    private readonly Vector2 LifeTimeRange = new Vector2(20, 50);
    /// <summary>
    /// Lower and upper alpha bounds used by DistanceWasChanged.
    /// </summary>
    private readonly Vector2 AlphaRange = new Vector2(0.1f, 1);


    private Object m_Prefab;
    private Transform m_Tranform;
    private Material m_CloudsMaterial;

    private Cloud[] m_Clouds = new Cloud[CloudsCount];
    private float m_RotationSpeed = 5;
    private float m_Radius = 60;

    private void Update()
    {
        // m_Tranform is only assigned in Init, so Update fails if it runs before Init.
        m_Tranform.Rotate(m_Tranform.up, m_RotationSpeed * Time.deltaTime);

        for (int i = 0; i < m_Clouds.Length; i++)
        {
            m_Clouds[i].m_TimeLeft -= Time.deltaTime;

            if (m_Clouds[i].m_TimeLeft <= 0)
            {
                switch (m_Clouds[i].m_State)
                {
                    case CloudState.Normal:
                        m_Clouds[i].m_State = CloudState.Hidden;
                        m_Clouds[i].m_TimeLeft = m_DissapearTime;
                        // Stops emission of this system only, not its children; particles already
                        // alive can still fade out.
                        m_Clouds[i].m_Particles.Stop(false);
                        break;
                    case CloudState.Hidden:
                        m_Clouds[i].m_State = CloudState.Normal;
                        m_Clouds[i].m_TimeLeft = Random.Range(LifeTimeRange.x, LifeTimeRange.y);
                        m_Clouds[i].m_Particles.Play(false);
                        
                        // The resulting vector has length m_Radius, because the unit-vector terms
                        // are scaled by it.
                        float val1 = Random.Range(-90f, 90f);
                        float val2 = Random.Range(0f, 360f);
                        Vector3 pos = new Vector3(Mathf.Sin(val1) * Mathf.Cos(val2), Mathf.Sin(val1) * Mathf.Sin(val2),
                            Mathf.Cos(val1)) * m_Radius;

                        Vector3 towards = pos.normalized;
                        Quaternion quaternion = new Quaternion();
                        // The cloud's up axis points away from the centre along towards, and its
                        // forward axis is perpendicular to both that and the object's up.
                        quaternion.SetLookRotation(Vector3.Cross(m_Tranform.up, towards).normalized, towards);

                        m_Clouds[i].m_GameObject.transform.position = pos;
                        m_Clouds[i].m_GameObject.transform.rotation = quaternion;
                        break;
                }
            }
        }
    }

    public void Init(CloudsType type)
    {
        m_Tranform = transform;
        // Random starting orientation, so spin axes differ between instances.
        m_Tranform.Rotate(SunnyRandom.GetRandom(0, 360), SunnyRandom.GetRandom(0, 360), SunnyRandom.GetRandom(0, 360));

        // Any other type keeps the field defaults, speed 5 and radius 60.
        switch (type)
        {
            case CloudsType.Close:
                m_RotationSpeed = 3;
                m_Radius = 33;
                break;
            case CloudsType.Far:
                m_RotationSpeed = 2;
                m_Radius = 35;
                break;
        }
        
        m_Prefab = PrefabManager.GetPlanetPrefab(PrefabManager.GetSkinFromGroup(PrefabGroup.obstacles),
            "OneCloud",
            GameManager.GetGameManager().m_BuildingManager.GetSkin(BuildingManager.SkinType.Planet),
            PrefabManager.LoadObjType.Prefab);

        for (int i = 0; i < CloudsCount; i++)
        {
            float val1 = Random.Range(-90f, 90f);
            float val2 = Random.Range(0f, 360f);
            Vector3 pos = new Vector3(Mathf.Sin(val1) * Mathf.Cos(val2), Mathf.Sin(val1) * Mathf.Sin(val2),
                Mathf.Cos(val1)) * m_Radius;
            Vector3 towards = pos.normalized;
            Quaternion quaternion = new Quaternion();
            quaternion.SetLookRotation(Vector3.Cross(m_Tranform.up, towards).normalized, towards);

            // Each cloud is placed on the sphere, then parented so it turns with the object.
            m_Clouds[i].m_GameObject = Instantiate(m_Prefab, pos, quaternion) as GameObject;
            m_Clouds[i].m_Particles = m_Clouds[i].m_GameObject.GetComponent<ParticleSystem>();
            m_Clouds[i].m_GameObject.transform.parent = m_Tranform;
            m_Clouds[i].m_TimeLeft = Random.Range(LifeTimeRange.x, LifeTimeRange.y);
            m_Clouds[i].m_State = CloudState.Normal;

            // Reading .material on the first cloud makes its own copy. Later clouds are given that
            // copy as sharedMaterial, so one SetColor call tints every cloud.
            if (m_CloudsMaterial == null)
            {
                m_CloudsMaterial = m_Clouds[i].m_Particles.GetComponent<Renderer>().material;
            }
            else
            {
                m_Clouds[i].m_Particles.GetComponent<Renderer>().sharedMaterial = m_CloudsMaterial;
            }
        }
    }

    public void DistanceWasChanged(float distance)
    {
        // Before Init there is no material, so calls are ignored.
        if (m_CloudsMaterial != null)
        {
            // Alpha rises by 0.005 per unit beyond 100. For example, 200 gives 0.1 + 0.5 = 0.6,
            // anything at or below 100 gives 0.1, and 280 or more is clamped to 1.
            float val = Mathf.Clamp(AlphaRange.x + (distance - 100) * 0.005f, AlphaRange.x, AlphaRange.y);
            Color color = Color.white;
            color.a = val;

            m_CloudsMaterial.SetColor(PrefabManager.TintColor, color);
        }
    }
}
