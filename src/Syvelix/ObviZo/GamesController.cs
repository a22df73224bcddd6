/*
 * Starts a mini-game scene only when the user has an active store or carrier-billing subscription;
 * otherwise it shows the subscribe prompt.
 */
using UnityEngine;
using System.Collections;

namespace Syvelix.ObviZo
{
    public class GamesController : MonoBehaviour
    {
        public DialogBox _dialogBox;

        public void OnMemoryGameClick()
        {
            LoadLevel("MemoryGame");
        }

        public void OnConnectGameClick()
        {
            LoadLevel("ConnectDotsGame");
        }

        public void OnShadowsGameClick()
        {
            LoadLevel("ShadowsGame");
        }

        private void LoadLevel(string level)
        {
            if(Subscription.CheckActiveStoreSubscription("WAITING_TALSATEC_DEFINITION") || 
               Subscription.CheckActiveCarrierBillingSubscription("com.talsatec.br.DranevioGogos.semanal.1"))
                StartCoroutine(AsyncLoadLevel(level));
            else
                _dialogBox.ShowSubscribe();
        }

        private IEnumerator AsyncLoadLevel(string level)
        {
            _dialogBox.ShowBasic(StringDatabase.Loading, true);
            // The loading dialog appears, then 0.2 s pass before the scene load begins. The load
            // is not awaited, so the coroutine ends right after starting it.
            yield return new WaitForSeconds(0.2f);
            Application.LoadLevelAsync(level);
            yield break;
        }
    }
}
