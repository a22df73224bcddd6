/*
 * Starts the app on its hub screen and opens each section page from button handlers. Awake loads
 * or creates the user data, prepares the image database, hands that same user data to the three
 * albums, and initializes the subscription and other plugins. A static flag, when set before this
 * scene loads, opens the games page directly.
 */
using UnityEngine;

namespace Syvelix.ObviZo
{
    /// <summary>
    /// A classe principal do app, gerencia a transição entre as telas e inicia a aplicação.
    /// </summary>
    public class NewsstandController : MonoBehaviour
    {
        public int desiredAppFramerate = 30;
        public ImageDatabase _imageDatabase;
        public CollectionController _stickerAlbum;
        public CollectionController _gogoAlbum;
        public PageAnim _gamesController;
        public PanelController _gogoIconAlbum;
        public GogoCameraController _gogoCamera;
        public PageAnim _talsatecHelp;
        public DialogBox _dialogBox;
        public PageAnim _configurations;
        public GameObject _cyteraLabel;
        /// <summary>
        /// Static, so its value survives a scene load. Awake reads it once and clears it after
        /// opening the games page.
        /// </summary>
        public static bool returningFromGame = false;
        private UserData userData;

        void Awake()
        {
            Application.targetFrameRate = desiredAppFramerate;
            
            // Carrega os dados do usuário do disco.

            userData = UserData.Load();

            // A null from Load is replaced with a new UserData, so the Setup calls below never
            // receive null.
            if( userData == null )
            {
                userData = new UserData();
            }
            
            // The image database is initialized before the albums are set up, and all three Setup
            // calls share the single userData instance.
            _imageDatabase.Init();

            _stickerAlbum.Setup( userData );
            _gogoAlbum.Setup( userData );
            _gogoIconAlbum.Setup( userData );

            InitPlugins();

            if ( returningFromGame )
            {
                ShowGamesScreen();
                returningFromGame = false;
            }

            FlurryIntegration.Log("Entry: Newsstand");
        }

        public void OnAlbumClick()
        {
            _stickerAlbum.Show();
            FlurryIntegration.Log("Entry: Album");
        }

        public void OnMyGogosClick()
        {
            _gogoAlbum.Show();
            FlurryIntegration.Log("Entry: MyGogos");
        }

        public void ShowGamesScreen()
        {
            _gamesController.Show();
            FlurryIntegration.Log("Entry: Games");
        }

        public void OnMeetTheGogosClick()
        {
            _gogoIconAlbum.Show();
            FlurryIntegration.Log("Entry: Meet the Gogos");
        }

        public void OnPhotoClick()
        {
            _gogoCamera.Show();
            FlurryIntegration.Log("Entry: Photo");
        }

        public void OnHelpClick()
        {
            _talsatecHelp.Show();
            FlurryIntegration.Log("Entry: Help");
            // The label stays hidden while help or configurations are open; ConfigController.Hide
            // shows it again.
            _cyteraLabel.SetActive(false);
        }

        public void OnConfigClick()
        {
            _configurations.Show();
            FlurryIntegration.Log("Entry: Configurations");
            _cyteraLabel.SetActive(false);
        }

        void InitPlugins()
        {
            Subscription.Init();
            FlurryIntegration.StartSession();
            HermesIntegration.InitHermes();
        }
    }
}
