/*
 * Moves an object around a pivot on a horizontal circle in local space. Its angle comes from the
 * local player's synchronized time, so the position follows that shared clock instead of building
 * up frame by frame. The speed and pivot are saved and loaded through the scene loader JSON.
 */
using UnityEngine;

public class RotationAnimation : ObjectsAnimationBase
{
    public Vector3 m_PivotPoint;
    public float m_RotationSpeed = 10f;

    private float m_RotationRadius;
    private float m_StartAngle;
    
    public override SimpleJSONExt.JSONClass SaveForSceneLoader()
    {
        SimpleJSONExt.JSONClass jsonB = base.SaveForSceneLoader();

        jsonB["speed"].AsFloat = m_RotationSpeed;
        jsonB["px"].AsFloat = m_PivotPoint.x;
        jsonB["py"].AsFloat = m_PivotPoint.y;
        jsonB["pz"].AsFloat = m_PivotPoint.z;

        return jsonB;
    }

    //--------------------------------------------------------------------------------
    public override void LoadFromSceneLoader(SimpleJSONExt.JSONClass json, SceneLoader loader)
    {
        base.LoadFromSceneLoader(json, loader);

        m_RotationSpeed = json["speed"].AsFloat;
        m_PivotPoint.x = json["px"].AsFloat;
        m_PivotPoint.y = json["py"].AsFloat;
        m_PivotPoint.z = json["pz"].AsFloat;
    }

    //--------------------------------------------------------------------------------
    protected override void Start()
    {
        base.Start();

        // The radius and start angle come from where the object was placed: a local position of
        // (3, 0, 4) around a zero pivot gives radius 5 and a start angle of atan2(4, 3) in
        // radians.
        Vector3 direction = m_Transform.localPosition - m_PivotPoint;
        m_RotationRadius = direction.magnitude;
        m_StartAngle = Mathf.Atan2(direction.z, direction.x);
    }

    private void FixedUpdate()
    {
        // Without a local player there is no synchronized time, so the object stays where it is.
        if(GameManager.GetGameManager().m_MyPlayer != null)
        {
            float angle = m_StartAngle + GameManager.GetGameManager().m_MyPlayer.GetSynchTimeWithPrediction() * m_RotationSpeed;
            // The height is taken from the pivot, so the orbit lies in the pivot's horizontal
            // plane.
            m_Transform.localPosition = m_PivotPoint + new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle)) * m_RotationRadius;
        }
    }
}
