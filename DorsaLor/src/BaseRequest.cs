/*
 * Base for outgoing server requests: each constructor stamps m_Request with an id and the runtime
 * type name, subclasses add their own fields, and CheckResponce later reads m_Responce, sets
 * m_Status and fires the stored callback. On failure the default check logs, reports to analytics
 * and, unless a subclass returns false from IsErrorMessage, shows a critical dialog.
 */
using UnityEngine;
using UnityEngine.Events;
using DorsaLor.Network;

public class BaseRequest
{
    public delegate void EventCallback(BaseRequest request);
    static ushort m_RequestInstance = 0;

    public BaseRequest(EventCallback callback)
    {
        // Ids cycle from 1 to 65535: the counter starts at 0, and at 65535 it is reset before the
        // increment, so the next id is 1 again. The counter is static, so every request type
        // shares it.
        if (m_RequestInstance == ushort.MaxValue)
            m_RequestInstance = 0;

        m_RequestInstance++;
        m_Request["id"].AsInt = m_RequestInstance;
        m_Request["type"] = this.GetType().ToString();
        m_Callback = callback;
    }

    public SimpleJSONExt.JSONClass m_Request = new SimpleJSONExt.JSONClass();
    /// <summary>
    /// server response
    /// </summary>
    public SimpleJSONExt.JSONClass m_Responce = null;

    public RequestStatus m_Status;

    protected event EventCallback m_Callback;

    protected void SendCallBack()
    {
        if (m_Callback != null)
            m_Callback(this);
    }

    protected virtual bool IsErrorMessage() { return true; }
    public virtual void CheckResponce(RequestManager manager)
    {

        if (string.Equals(m_Responce["status"], "ok"))
            m_Status = RequestStatus.Success;
        else
        {
            m_Status = RequestStatus.Failed;

            Debug.LogError("Error in request " + m_Responce["error"].AsInt);
            AnalyticsEvents.SendRequestError(GetType().ToString(), m_Responce.ToString(), UnnyNet.m_UnnyInstance.GetServerAddress());
            if (IsErrorMessage())
            {
                FENNOVO.GUIManager.m_Instance.SwitchWait(false, true);
                if (m_Responce["reconnect"].AsBool)
                {
                    FENNOVO.GUIManager.m_Instance.OpenCritical(this,
                        (InstanceErrors)m_Responce["error"].AsInt,
                        BaseNetwork.m_Instance.ClientWasAskedToReconnect,
                        false,
                        "win_reload");
                }
                else
                    FENNOVO.GUIManager.m_Instance.OpenCritical(null,
                        (InstanceErrors)m_Responce["error"].AsInt,
                        null,
                        true,
                        "win_ok");
            }
        }

        // The callback fires on success and on failure, after any dialog has been opened.
        SendCallBack();
    }
}
