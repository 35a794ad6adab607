/*
 * iOS sign-in through Unity's Social API. SignIn starts authentication, which finishes later, and
 * returns the same instance at once; the callback then reports the outcome and fires the Shown
 * notifications. IsLoggedIn reports false and GetLogin null, whatever the authentication state.
 */
using UnityEngine;
using UnityEngine.Events;

namespace DorsaLor.iOS
{
    public class IPG : DorsaLor.GameCenter.GameCenter
    {        
        public IPG()
        {
        }

        public override DorsaLor.Network.API.BindType GetBindType()
        {
            return DorsaLor.Network.API.BindType.ios;
        }

        public override DorsaLor.GameCenter.GameCenter Init()
        {
            return this;
        }

        public override DorsaLor.GameCenter.GameCenter SignIn()
        {
            // The default callback only logs the result.
            return SignIn(delegate(bool success) {
            Debug.Log("Signin: " + success);

            });
        }

        public override bool IsLoggedIn()
        {
            return false;
        }

        public override void Logout()
        {

        }

        public override string GetLogin()
        {
            return null;
        }

        public override DorsaLor.GameCenter.GameCenter SignIn(UnityAction<bool> signResult)
        {
            // Authenticate completes later, so this returns before sign-in finishes; signResult
            // must not be null, since it is invoked for every outcome.
            Social.localUser.Authenticate(success =>
            {
                // Shown runs first for every outcome, then the caller's callback; ShownWithSuccess
                // follows only on success.
                Shown();

                signResult.Invoke(success);

                if (success)
                {
                    ShownWithSuccess();
                }
                else
                {
                    UnityEngine.Debug.LogError("can't auth");
                }
            });
            return this;
        }

        public override void GetToken(UnityAction<TokenMeta> callBack)
        {
            if (Social.localUser.authenticated)
            {
                callBack(null);
            }
            else
            {
                callBack(null);
            }
        }

        public override void SignOut()
        {

        }
    }
}
