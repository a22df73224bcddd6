// What the editor's Main scene would hold: the newsstand, its pages, the dialog box and the app's services.
// The canvas sits at (360, 640) with scale 1, so a UI object's world position is its screen position.
using UnityEngine;
using UnityEngine.UI;
using Syvelix.ObviZo;

namespace Example
{
    public static class MainScene
    {
        public const string CloudinaryCloud = "obvizo", CloudinaryKey = "123456789012345", CloudinarySecret = "obvizo-secret";
        /// <summary>
        /// Filled in by Build and read by the helpers below, so Build's order matters: Page reads
        /// canvas and pageAnimations, Item and Album put templates under prefabs, Collection reads
        /// dialog, and Configurations and Sms read subscriptions and dialog.
        /// </summary>
        static Transform canvas, prefabs;
        static RuntimeAnimatorController pageAnimations;
        static DialogBox dialog;
        static SubscriptionManager subscriptions;

        /// <summary>
        /// Wires the whole scene in one pass: services first, then the share renderer, the inactive
        /// template root and the page state machine, then the canvas with its albums, pages and
        /// dialog box, and last the newsstand that holds references to them.
        /// </summary>
        public static void Build()
        {
            // Before the newsstand: its Awake lays out the Gogo album, which reads AppInfo.Instance.
            AppInfo info = new GameObject("AppInfo").AddComponent<AppInfo>();
            // NewGogo takes file, name, then courage, humour, team spirit and friendship, so the
            // four numbers are those stats in that order.
            info._gogos = new Gogo[]
            {
                NewGogo("gogo_01", "Faísca", 8, 6, 7, 9), NewGogo("gogo_02", "Bolota", 5, 9, 8, 7),
                NewGogo("gogo_03", "Pipoca", 6, 10, 6, 8), NewGogo("gogo_04", "Tufão", 10, 4, 7, 6),
                NewGogo("gogo_05", "Rabisco", 4, 8, 9, 10), NewGogo("gogo_06", "Zigue", 7, 7, 10, 8)
            };
            // Kept in a static field because Configurations and Sms hand it to the configuration
            // page and to each SMS controller.
            subscriptions = new GameObject("SubscriptionManager").AddComponent<SubscriptionManager>();

            GameObject share = new GameObject("ShareRenderer");
            Camera shareCamera = share.AddComponent<Camera>();
            // The share camera renders into a 600x315 texture rather than the screen, and the
            // message label sits on a rect of that size under it, inset to 560x280.
            shareCamera.targetTexture = new RenderTexture(600, 315, 24);
            shareCamera.backgroundColor = new Color(0.1f, 0.4f, 0.8f);
            TextureRenderer textureRenderer = share.AddComponent<TextureRenderer>();
            textureRenderer._camera = shareCamera;
            textureRenderer._renderTexture = shareCamera.targetTexture;
            textureRenderer._message = Label("Message", Rect("ShareCanvas", share.transform, 0, 0, 600, 315), "", 0, 0, 560, 280);
            GameObject facebook = new GameObject("FacebookIntegration");
            // The Facebook component gets the texture renderer, and the upload component on the
            // same object gets the cloud name, key and secret constants declared above.
            facebook.AddComponent<FacebookIntegration>()._textureRenderer = textureRenderer;
            Cloudinary cloudinary = facebook.AddComponent<Cloudinary>();
            cloudinary._cloudName = CloudinaryCloud;
            cloudinary._apiKey = CloudinaryKey;
            cloudinary._apiSecret = CloudinarySecret;

            prefabs = new GameObject("Prefabs").transform;
            // Inactive, so the item, image, header and panel templates parented here neither show
            // nor run on their own.
            prefabs.gameObject.SetActive(false);
            // Every page's Animator shares this controller: it starts in PageHidden, the enter and
            // leave states each last 0.3 and name the state that follows (PageShown, PageHidden),
            // and the two resting states have neither a length nor a next state.
            pageAnimations = new RuntimeAnimatorController { initialState = "PageHidden" };
            pageAnimations.states.Add(new RuntimeAnimatorController.State("PageHidden", null, 0f, null));
            pageAnimations.states.Add(new RuntimeAnimatorController.State("PageEnter", "Enter", 0.3f, "PageShown"));
            pageAnimations.states.Add(new RuntimeAnimatorController.State("PageShown", null, 0f, null));
            pageAnimations.states.Add(new RuntimeAnimatorController.State("PageLeave", "Leave", 0.3f, "PageHidden"));

            canvas = Rect("Canvas", null, 360, 640, 720, 1280);
            ImageDatabase database = new GameObject("ImageDatabase").AddComponent<ImageDatabase>();
            // Three config assets loaded from Resources by path, for stickers, Gogos and Gogo
            // icons.
            database._stickersConfig = Resources.Load<TextAsset>("Config/Stickers");
            database._gogosConfig = Resources.Load<TextAsset>("Config/Gogos");
            database._gogoIconsConfig = Resources.Load<TextAsset>("Config/GogoIcons");
            // The label at the bottom of the canvas is later handed to the help page, the
            // configuration page and the newsstand.
            GameObject cytera = Label("CyteraLabel", canvas, "Cytera", 0, -600).gameObject;
            Label("FPS", canvas, "", -290, -620, 140, 40).gameObject.AddComponent<FPSViewer>();
            // The dialog covers the whole canvas; its panels are added only after the
            // configuration page exists, and then the dialog is switched off.
            dialog = Img("DialogBox", canvas, 0, 0, 720, 1280).gameObject.AddComponent<DialogBox>();

            // Albums share the item prefabs; the sticker album also has the puzzle layouts and section headers.
            CollectionItem single = Item("SinglePortrait", 300, 400), portrait = Item("PortraitPiece", 250, 330);
            CollectionItem landscape = Item("LandscapePiece", 500, 250), triple = Item("TriplePiece", 200, 300);
            CollectionController stickers = Collection("StickerAlbum", "Álbum de Figurinhas", AlbumView.ContentType.Stickers, database, single, portrait, landscape, triple);
            AlbumView view = stickers.GetComponent<AlbumView>();
            // The extra markers go under the inactive Markers parent that Album made; e.g. two
            // 250-wide portraits at x -130 and 130 leave 10 between them, and three 200-wide
            // pieces at -220, 0 and 220 leave 20.
            Transform markers = view._topLeftMarker.parent;
            view._leftPortraitDoubleMarker = Rect("LeftPortraitDouble", markers, -130, -250, 250, 330);
            view._rightPortraitDoubleMarker = Rect("RightPortraitDouble", markers, 130, -250, 250, 330);
            view._bottomLeftQuadPortraitMarker = Rect("BottomLeftQuadPortrait", markers, -130, -610, 250, 330);
            view._topLandscapeDoubleMarker = Rect("TopLandscapeDouble", markers, 0, -250, 500, 250);
            view._bottomLandscapeDoubleMarker = Rect("BottomLandscapeDouble", markers, 0, -530, 500, 250);
            view._leftTriplePortraitMarker = Rect("LeftTriplePortrait", markers, -220, -250, 200, 300);
            view._middleTriplePortraitMarker = Rect("MiddleTriplePortrait", markers, 0, -250, 200, 300);
            view._rightTriplePortraitMarker = Rect("RightTriplePortrait", markers, 220, -250, 200, 300);
            // Every puzzle layout reuses the single-portrait background that Collection made for
            // this album.
            view._portraitDoubleBackground = view._landscapeDoubleBackground = view._quadPortraitBackground = view._singlePortraitBackground;
            view._hexPortraitBackground = view._triplePortraitBackground = view._singlePortraitBackground;
            // Top anchors the 80-high header template to its parent's top and drops it by half its
            // height, to y -40.
            view._sectionHeader = Top(Rect("SectionHeader", prefabs, 0, 0, 720, 80)).gameObject.AddComponent<SectionHeader>();
            view._sectionHeader._label = Label("Label", view._sectionHeader.transform, "", 0, 0, 700, 80);
            view._sectionHeaderHeight = 100;
            view._sectionHeaderDeltaY = 170;
            view._commonSectionHeader = "Figurinhas comuns";
            view._portraitASectionHeader = "Figurinhas especiais";
            view._talsatecSectionHeader = "Figurinhas Talsatec";
            view._puzzleSectionHeader = "Quebra-cabeças";
            // Same item templates, but this view gets none of the puzzle markers, backgrounds or
            // section headers set just above.
            CollectionController gogos = Collection("GogoAlbum", "Meus Gogos", AlbumView.ContentType.Gogos, database, single, portrait, landscape, triple);

            // A 340 row makes the markers 280 high and puts the bottom-left marker at y -590.
            PanelController panel = Album<PanelController>("MeetTheGogos", "Conheça os Gogos", AlbumView.ContentType.GogoIcons, database, 340);
            panel._dialogBox = dialog;
            // No caption and no target; the click is routed to PanelItem's OnClick once that
            // component exists.
            Button icon = Btn("PanelItem", prefabs, null, 0, 0, null, null, 280, 280);
            panel._panelItem = icon.gameObject.AddComponent<PanelItem>();
            icon.onClick.AddPersistentListener(panel._panelItem, "OnClick");
            Back(panel.gameObject, panel.GetComponent<PageAnim>(), "Hide");
            // Empty title: the Title label that Page made is then looked up by name and given to
            // the details controller.
            GameObject page = Page("GogoDetails", "");
            GogoDetailsController details = panel._gogoDetailsController = page.AddComponent<GogoDetailsController>();
            details._appInfo = info;
            details._title = page.transform.Find("Title").GetComponent<Text>();
            details._portrait = Img("Portrait", page.transform, 0, 200, 400, 520);
            // The four stats sit on one row at y -200, 160 apart.
            details._courageAmount = Stat(page.transform, "Courage", "Coragem", -240, -200);
            details._humourAmount = Stat(page.transform, "Humour", "Humor", -80, -200);
            details._teamSpiritAmount = Stat(page.transform, "TeamSpirit", "Equipe", 80, -200);
            details._friendshipAmount = Stat(page.transform, "Friendship", "Amizade", 240, -200);
            Back(page, details, "Hide");

            page = Page("Games", "Brincadeiras");
            GamesController games = page.AddComponent<GamesController>();
            games._dialogBox = dialog;
            // Three game buttons, 250 apart, from y 250 down to -250.
            Btn("MemoryGameButton", page.transform, "Memória", 0, 250, games, "OnMemoryGameClick", 400, 200);
            Btn("ConnectGameButton", page.transform, "Ligue as Estrelas", 0, 0, games, "OnConnectGameClick", 400, 200);
            Btn("ShadowsGameButton", page.transform, "Sombras", 0, -250, games, "OnShadowsGameClick", 400, 200);
            Back(page, page.GetComponent<PageAnim>(), "Hide");

            page = Page("Camera", "Foto");
            GogoCameraController camera = page.AddComponent<GogoCameraController>();
            // Photo and cover share one 480x640 rect; the frame is 20 larger each way, so it rims
            // them by 10 on every side.
            camera._photo = Add<RawImage>("Photo", page.transform, 0, 60, 480, 640);
            camera._cover = Add<RawImage>("Cover", page.transform, 0, 60, 480, 640);
            camera._frame = Img("Frame", page.transform, 0, 60, 500, 660);
            camera._frames = new Texture2D[3];
            for (int i = 0; i < 3; i++)
            {
                // A copy per pass, so each lambda captures its own index; capturing i would give
                // every button the loop's final value, 3.
                int frame = i;
                camera._frames[i] = Resources.Load<Texture2D>("Frames/frame_" + i);
                // Frame buttons at x -220, 0 and 220; the target is null, so Btn adds no
                // persistent listener and this runtime listener passes the frame index.
                Btn("Frame" + i, page.transform, "Moldura " + (i + 1), -220 + 220 * i, -360, null, null, 200, 120).onClick.AddListener(() => camera.OnFrameClick(frame));
            }
            Btn("Shutter", page.transform, "Tirar foto", 0, -530, camera, "VerifySubscribe", 300, 120);
            camera._dialogBox = dialog;
            camera._baseLayoutWidth = 720;
            Back(page, camera, "Hide");
            page = Page("CheckPhoto", "Sua foto");
            // The check page is reached only through the camera controller, which holds it.
            CheckPhotoController check = camera._checkPhotoController = page.AddComponent<CheckPhotoController>();
            check._snapshotImage = Add<RawImage>("Snapshot", page.transform, 0, 60, 480, 640);
            check._dialogBox = dialog;
            Btn("Accept", page.transform, "Salvar", 150, -450, check, "OnAcceptPhoto", 250, 120);
            Btn("Retake", page.transform, "Tirar outra", -150, -450, check, "Hide", 250, 120);
            Back(page, check, "Hide");

            TalsatecHelp help = Help(cytera);
            ConfigController config = Configurations(cytera);
            // The dialog reaches the configuration page through its PageAnim, not its controller.
            dialog._configurations = config.GetComponent<PageAnim>();
            dialog._basicDialog = Img("Basic", dialog.transform, 0, 0, 600, 400).gameObject;
            dialog._content = Label("Content", dialog._basicDialog.transform, "", 0, 50, 560, 200);
            dialog._activityIcon = Img("Activity", dialog._basicDialog.transform, 0, -120, 80, 80);
            dialog._activityIcon.gameObject.AddComponent<SpinnerAnim>();
            SubscribeDialog offer = Img("Subscribe", dialog.transform, 0, 0, 600, 700).gameObject.AddComponent<SubscribeDialog>();
            dialog._subscribeDialog = offer.gameObject;
            offer._subscriptionInfo = Label("Info", offer.transform, "", 0, 120, 560, 360);
            // The caption is an empty string, not null, so Btn creates the Text child that Find
            // looks up; with a null caption Find would return null and GetComponent would throw.
            offer._subscribeButtonText = Btn("SubscribeButton", offer.transform, "", 0, -200, dialog, "OnSubscribe", 300, 100).transform.Find("Text").GetComponent<Text>();
            Btn("Close", offer.transform, "X", 250, 300, dialog, "Hide", 80, 80);
            // Both panels, and then the dialog itself, start inactive.
            dialog._basicDialog.SetActive(false);
            offer.gameObject.SetActive(false);
            dialog.gameObject.SetActive(false);

            // Made after the pages, so that its Start runs after theirs, as the editor's execution order has it.
            Transform stand = Img("Newsstand", canvas, 0, 0, 720, 1280).transform;
            // Moved to the first place among the canvas's children, so it is drawn under every
            // page and the dialog.
            stand.SetAsFirstSibling();
            NewsstandController news = stand.gameObject.AddComponent<NewsstandController>();
            // Flat triples of object name, caption and NewsstandController method.
            string[] menu = { "AlbumButton", "Álbum", "OnAlbumClick", "MyGogosButton", "Meus Gogos", "OnMyGogosClick",
                "MeetTheGogosButton", "Conheça os Gogos", "OnMeetTheGogosClick", "GamesButton", "Brincadeiras", "ShowGamesScreen",
                "PhotoButton", "Foto", "OnPhotoClick", "HelpButton", "Ajuda", "OnHelpClick" };
            for (int i = 0; i < menu.Length / 3; i++)
            {
                // i % 2 picks the column (-170 or 170) and i / 2 the row: i = 0 to 5 give y 380,
                // 380, 80, 80, -220, -220, a two-by-three grid of 300x260 buttons.
                Btn(menu[3 * i], stand, menu[3 * i + 1], i % 2 == 0 ? -170 : 170, 380 - i / 2 * 300, news, menu[3 * i + 2], 300, 260);
            }
            Btn("ConfigButton", stand, "Configurações", 250, 580, news, "OnConfigClick", 200, 80);
            news._imageDatabase = database;
            news._stickerAlbum = stickers;
            news._gogoAlbum = gogos;
            news._gogoIconAlbum = panel;
            // Games, help and configuration are passed as their PageAnim; the albums and camera as
            // their controllers.
            news._gamesController = games.GetComponent<PageAnim>();
            news._gogoCamera = camera;
            news._talsatecHelp = help.GetComponent<PageAnim>();
            news._dialogBox = dialog;
            news._configurations = config.GetComponent<PageAnim>();
            news._cyteraLabel = cytera;
        }

        static Gogo NewGogo(string file, string name, int courage, int humour, int teamSpirit, int friendship)
        {
            return new Gogo { _imageFileName = file, _name = name, _courage = courage, _humour = humour, _teamSpirit = teamSpirit, _friendship = friendship };
        }

        static RectTransform Rect(string name, Transform parent, float x, float y, float w, float h)
        {
            // A RectTransform added to a bare GameObject; a null parent leaves it at the scene
            // root, which is how the canvas is made.
            RectTransform r = new GameObject(name).AddComponent<RectTransform>();
            r.SetParent(parent);
            r.anchoredPosition = new Vector2(x, y);
            r.sizeDelta = new Vector2(w, h);
            return r;
        }

        // Anchored at the top of its scroll view, as a scroll view's content is.
        static RectTransform Top(RectTransform r)
        {
            r.anchorMin = r.anchorMax = new Vector2(0.5f, 1f);
            // Example: the 460-high album content is placed at y -230, so its top edge meets the
            // parent's top.
            r.anchoredPosition = new Vector2(0, -r.sizeDelta.y / 2);
            return r;
        }

        static T Add<T>(string name, Transform parent, float x, float y, float w, float h) where T : Component
        {
            return Rect(name, parent, x, y, w, h).gameObject.AddComponent<T>();
        }

        static Image Img(string name, Transform parent, float x, float y, float w, float h)
        {
            return Add<Image>(name, parent, x, y, w, h);
        }

        static Text Label(string name, Transform parent, string text, float x, float y, float w = 600, float h = 60)
        {
            Text t = Add<Text>(name, parent, x, y, w, h);
            t.text = text;
            return t;
        }

        /// <summary>
        /// An Image with a Button on it; a null caption leaves out the Text child and a null target
        /// leaves out the persistent listener, so callers can add their own.
        /// </summary>
        static Button Btn(string name, Transform parent, string caption, float x, float y, UnityEngine.Object target, string method, float w = 300, float h = 100)
        {
            Button b = Img(name, parent, x, y, w, h).gameObject.AddComponent<Button>();
            if (caption != null)
            {
                Label("Text", b.transform, caption, 0, 0, w, h);
            }
            if (target != null)
            {
                b.onClick.AddPersistentListener(target, method);
            }
            return b;
        }

        static InputField Field(string name, Transform parent, float y)
        {
            // Input fields are 600x80 and centered across the page; callers pick only y.
            return Img(name, parent, 0, y, 600, 80).gameObject.AddComponent<InputField>();
        }

        static GameObject Page(string name, string title)
        {
            // Needs canvas and pageAnimations set; each page is a full-canvas image with the
            // shared Animator controller, a PageAnim, a PageOptimizer and a Title label 590 up,
            // near the top of the 1280-high page.
            GameObject page = Img(name, canvas, 0, 0, 720, 1280).gameObject;
            page.AddComponent<Animator>().runtimeAnimatorController = pageAnimations;
            page.AddComponent<PageAnim>();
            page.AddComponent<PageOptimizer>();
            Label("Title", page.transform, title, 0, 590, 480, 80);
            return page;
        }

        // A visible back button, and the invisible one whose BackButton answers the Escape key while the page is on top.
        static void Back(GameObject page, UnityEngine.Object target, string method)
        {
            // Both buttons share one place and one target; the second has no caption, and its
            // BackButton takes the PageAnim that Page has already added.
            Btn("Back", page.transform, "Voltar", -290, 590, target, method, 120, 80);
            Btn("BackButton", page.transform, null, -290, 590, target, method, 120, 80).gameObject.AddComponent<Syvelix.ObviZo.BackButton>()._pageAnim = page.GetComponent<PageAnim>();
        }

        static CollectionItem Item(string name, float w, float h)
        {
            // Every part is placed from w and h: for SinglePortrait (300x400) the image rect is
            // 260x320 at y 10, the counter and the minus and plus buttons sit at y -170, 30 above
            // the bottom edge, minus at x -110 and plus at 110, and the title strip spans the top
            // at y 175.
            CollectionItem item = Rect(name, prefabs, 0, 0, w, h).gameObject.AddComponent<CollectionItem>();
            item._imageRect = Rect("ImageRect", item.transform, 0, 10, w - 40, h - 80);
            item._counter = Img("Counter", item.transform, 0, 30 - h / 2, 80, 50).gameObject;
            item._counterLabel = Label("Label", item._counter.transform, "x0", 0, 0, 80, 50);
            item._decreaseButton = Btn("Minus", item.transform, "-", 40 - w / 2, 30 - h / 2, null, null, 60, 50);
            item._increaseButton = Btn("Plus", item.transform, "+", w / 2 - 40, 30 - h / 2, null, null, 60, 50);
            item._title = Img("Title", item.transform, 0, h / 2 - 25, w, 50).gameObject;
            item._name = Label("Name", item._title.transform, "", 0, 0, w, 50);
            // The title strip starts hidden, and missing items use 30 percent alpha.
            item._title.SetActive(false);
            item._missingItemColor = new Color(1f, 1f, 1f, 0.3f);
            item._shouldUpdateUIComponentsForOptimization = true;
            return item;
        }

        // A page with an album: the controller, AlbumView, ImageManager and the proximity detector on the page, a scroll
        // view whose content starts one row high, the paging area, the markers of a two-column layout and the image prefab.
        static T Album<T>(string name, string title, AlbumView.ContentType type, ImageDatabase database, float rowHeight) where T : AlbumController
        {
            GameObject page = Page(name, title);
            // Controller, view, image manager and a 720x1400 collider, 120 taller than the page,
            // all live on the page object.
            T controller = page.AddComponent<T>();
            AlbumView view = page.AddComponent<AlbumView>();
            ImageManager images = page.AddComponent<ImageManager>();
            page.AddComponent<BoxCollider2D>().size = new Vector2(720, 1400);
            view._contentType = type;
            view._baseLayoutWidth = 720;
            view._baseLayoutHeight = 1280;
            view._scrollSectionIncrease = 100;
            view._scrollRect = Img("Scroll", page.transform, 0, -40, 720, 1000).gameObject.AddComponent<ScrollRect>();
            view._scrollRect.content = view._scrollableContent = Top(Rect("Content", view._scrollRect.transform, 0, 0, 720, rowHeight));
            view._pagingArea = Rect("PagingArea", page.transform, 0, 0, 720, 1280);
            view._pagingArea.gameObject.SetActive(false);
            Transform markers = Rect("Markers", page.transform, 0, 0, 720, 1280);
            markers.gameObject.SetActive(false);
            // Markers are 300 wide at x -170 and 170 and a row high less 60; the bottom-left one
            // is a full row lower, e.g. a 460 row gives 400-high markers and a bottom-left at y
            // -710.
            view._topLeftMarker = Rect("TopLeft", markers, -170, -250, 300, rowHeight - 60);
            view._topRightMarker = Rect("TopRight", markers, 170, -250, 300, rowHeight - 60);
            view._bottomLeftMarker = Rect("BottomLeft", markers, -170, -250 - rowHeight, 300, rowHeight - 60);
            images._imageDatabase = database;
            // Each album gets its own 200x260 image template named after it, with a matching
            // collider and the ManagedImage tag.
            ManagedImage image = Img(name + "Image", prefabs, 0, 0, 200, 260).gameObject.AddComponent<ManagedImage>();
            image.tag = AppTags.ManagedImage;
            image.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(200, 260);
            // An 8x8 sprite pivoted at its center, shown for images not yet loaded.
            image._unloadedImage = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f));
            image._unloadedImage.name = "Unloaded";
            images._portraitManagedImage = image;
            return controller;
        }

        static CollectionController Collection(string name, string title, AlbumView.ContentType type, ImageDatabase database,
            CollectionItem single, CollectionItem portrait, CollectionItem landscape, CollectionItem triple)
        {
            // Collection albums use 460-high rows.
            CollectionController album = Album<CollectionController>(name, title, type, database, 460);
            Transform page = album.transform;
            album._singlePortrait = single;
            // Slots of the same shape share one template: four portrait slots, two landscape and
            // three triple.
            album._leftPortraitDouble = album._rightPortraitDouble = album._bottomLeftQuadPortrait = album._bottomRightQuadPortrait = portrait;
            album._topLandscapeDouble = album._bottomLandscapeDouble = landscape;
            album._leftTriplePortrait = album._middleTriplePortrait = album._rightTriplePortrait = triple;
            AlbumView view = album.GetComponent<AlbumView>();
            // One 330x440 background template per collection album.
            view._singlePortraitBackground = (RectTransform)Img(name + "Background", prefabs, 0, 0, 330, 440).transform;
            view._singlePortraitBackground.gameObject.AddComponent<AlbumElementBackground>()._shouldUpdateUIComponentsForOptimization = true;
            album._progressBar = Img("ProgressBar", page, -60, 520, 400, 40);
            album._progressLabel = Label("ProgressLabel", page, "0", 220, 520, 100, 40);
            // Bottom row: three stats 130 apart, each as wide as its labels, then the share button
            // at x 250.
            album._myItemsCounter = Stat(page, "MyItems", "Tenho", -290, -580);
            album._collectionTotal = Stat(page, "Total", "Total", -160, -580);
            album._repeatItemsCounter = Stat(page, "Repeated", "Repetidas", -30, -580);
            Btn("ShareButton", page, "Compartilhar", 250, -580, album, "Share", 200, 80);
            album._dialogBox = dialog;
            album._maxItemCount = 9;
            album._shareDelay = 0.5f;
            album._shareMessageResultSeconds = 2f;
            Back(album.gameObject, album.GetComponent<PageAnim>(), "Hide");
            return album;
        }

        // A caption over its value.
        static Text Stat(Transform parent, string name, string caption, float x, float y)
        {
            // Caption 25 above and value 25 below the given point; only the value label, starting
            // at "0", is returned.
            Label(name + "Caption", parent, caption, x, y + 25, 130, 40);
            return Label(name, parent, "0", x, y - 25, 130, 40);
        }

        static TalsatecHelp Help(GameObject cytera)
        {
            // Builds the help page and its four subpages; help keeps the FAQ and About pages as
            // PageAnims and the report and suggestions pages as their controllers.
            GameObject page = Page("Help", "Ajuda");
            TalsatecHelp help = page.AddComponent<TalsatecHelp>();
            help._cyteraLabel = cytera;
            Btn("FAQButton", page.transform, "Perguntas frequentes", 0, 300, help, "OnFAQBtnClick", 500, 120);
            Btn("ReportButton", page.transform, "Relatar um problema", 0, 140, help, "OnReportAProblemBtnClick", 500, 120);
            Btn("SuggestionsButton", page.transform, "Sugestões", 0, -20, help, "OnSugestionBtnClick", 500, 120);
            Btn("AboutButton", page.transform, "Sobre", 0, -180, help, "OnAboutBtnClick", 500, 120);
            Back(page, help, "Hide");

            page = Page("FAQ", "Perguntas frequentes");
            Label("Question1", page.transform, "Como ganho figurinhas?", 0, 400);
            Label("Answer1", page.transform, "Toque em + em cada figurinha que você tiver.", 0, 330);
            Label("Question2", page.transform, "Como vejo os detalhes dos Gogos?", 0, 220);
            Label("Answer2", page.transform, "Assine e toque em um Gogo em Conheça os Gogos.", 0, 150);
            help._faqPage = page.GetComponent<PageAnim>();
            Back(page, help._faqPage, "Hide");

            page = Page("ReportAProblem", "Relatar um problema");
            ReportAProblemPage report = help._reportAProblemPage = page.AddComponent<ReportAProblemPage>();
            Transform content = Rect("Content", page.transform, 0, 0, 720, 1100);
            report._pageContent = content.gameObject;
            report._category = Rect("Categories", content, 0, 250, 720, 450).gameObject.AddComponent<ToggleGroup>();
            // allowSwitchOff lets the group end with no category chosen.
            report._category.allowSwitchOff = true;
            string[] categories = { "Não consigo entrar em uma área", "Falha na atualização", "Não funciona", "O app está travando", "O app fecha sozinho" };
            for (int i = 0; i < categories.Length; i++)
            {
                // Five 80-high toggles, 90 apart from y 180 to -180, fill the 450-high group.
                Toggle toggle = Img("Toggle" + (i + 1), report._category.transform, 0, 180 - 90 * i, 600, 80).gameObject.AddComponent<Toggle>();
                Label("Label", toggle.transform, categories[i], 0, 0, 580, 70);
                // Only the first category starts on.
                toggle.isOn = i == 0;
                toggle.group = report._category;
            }
            Label("EmailLabel", content, "Email", 0, -50);
            report._email = Field("Email", content, -120);
            Label("CommentsLabel", content, "Comentários", 0, -200);
            report._comments = Field("Comments", content, -270);
            Btn("SendButton", content, "Enviar", 0, -400, report, "SendProblem");
            // Parented to the page rather than the content, and starts hidden.
            report._messageSentLabel = Label("MessageSent", page.transform, "Mensagem enviada. Obrigado!", 0, 0).gameObject;
            report._messageSentLabel.SetActive(false);
            Back(page, page.GetComponent<PageAnim>(), "Hide");

            page = Page("Suggestions", "Sugestões");
            SuggestionsPage suggestions = help._suggestionsPage = page.AddComponent<SuggestionsPage>();
            content = Rect("Content", page.transform, 0, 0, 720, 1100);
            suggestions._pageContent = content.gameObject;
            suggestions._emailLabel = Label("EmailLabel", content, "Email", 0, 300);
            suggestions._emailField = Field("Email", content, 230);
            suggestions._commentsLabel = Label("CommentsLabel", content, "Sugestões", 0, 150);
            suggestions._commentsField = Field("Comments", content, 80);
            Btn("SendButton", content, "Enviar", 0, -100, suggestions, "SendSuggestion");
            suggestions._messageSentLabel = Label("MessageSent", page.transform, "Sugestão enviada. Obrigado!", 0, 0).gameObject;
            suggestions._messageSentLabel.SetActive(false);
            Back(page, page.GetComponent<PageAnim>(), "Hide");

            page = Page("About", "Sobre");
            Label("AppName", page.transform, "Gogos Álbum", 0, 200);
            Label("VersionCaption", page.transform, "Versão", -80, 100, 160, 60);
            page.AddComponent<AboutPage>()._versionNumberLabel = Label("Version", page.transform, "", 80, 100, 160, 60);
            help._aboutPage = page.GetComponent<PageAnim>();
            Back(page, help._aboutPage, "Hide");
            return help;
        }

        static ConfigController Configurations(GameObject cytera)
        {
            GameObject page = Page("Configurations", "Configurações");
            ConfigController config = page.AddComponent<ConfigController>();
            config._subscriptionManager = subscriptions;
            config._dialogBox = dialog;
            config._resultMessageSeconds = 2f;
            config._cyteraLabel = cytera;
            config._nonSubscriberUIiOS = Rect("NonSubscriberiOS", page.transform, 0, 100, 720, 700).gameObject;
            // The two non-subscriber panels and the subscriber panel share one rect; only the iOS
            // panel has DisableOnAndroid.
            config._nonSubscriberUIiOS.AddComponent<DisableOnAndroid>();
            config._nonSubscriberUIAndroid = Rect("NonSubscriberAndroid", page.transform, 0, 100, 720, 700).gameObject;
            config._subscriberUI = Rect("Subscriber", page.transform, 0, 100, 720, 700).gameObject;
            Label("Info", config._subscriberUI.transform, "Você é assinante. Aproveite os Gogos!", 0, 200);
            // The last argument decides whether the Auto screens are built: both Android
            // controllers get them and the iOS one does not.
            config._androidSubscribeBySMS = Sms<AndroidSubscribeBySMSController>("AndroidSubscribeBySMS", page, config, "OnGiveUpSubscribe", true);
            config._androidRestoreBySMS = Sms<AndroidRestoreBySMSController>("AndroidRestoreBySMS", page, config, "OnGiveUpRestore", true);
            config._iOSRestoreBySMS = Sms<iOSRestoreBySMSController>("iOSRestoreBySMS", page, config, "OnGiveUpRestore", false);
            // Both non-subscriber panels get the same text and buttons except restore by SMS: on
            // iOS it calls Show on the iOS SMS controller directly, on Android it goes through the
            // configuration controller.
            foreach (GameObject ui in new[] { config._nonSubscriberUIiOS, config._nonSubscriberUIAndroid })
            {
                PlatformTextFieldSwapper info = Label("Info", ui.transform, "", 0, 250, 600, 160).gameObject.AddComponent<PlatformTextFieldSwapper>();
                info._androidString = "Assine com o crédito do seu celular ou restaure a sua assinatura.";
                info._iosString = "Assine pela App Store ou restaure a sua assinatura.";
                Btn("SubscribeButton", ui.transform, "Assinar", 0, 80, config, "OnSubscribeBtnClick", 500, 110);
                Btn("RestoreByStoreButton", ui.transform, "Restaurar pela loja", 0, -60, config, "OnRestoreByStoreBtnClick", 500, 110);
                bool ios = ui == config._nonSubscriberUIiOS;
                Btn("RestoreBySMSButton", ui.transform, "Restaurar por SMS", 0, -200, ios ? config._iOSRestoreBySMS : config, ios ? "Show" : "OnRestoreBySMSBtnClick", 500, 110);
            }
            Btn("TermsButton", page.transform, "Termos de uso", 0, -400, config, "OnTermsOfUseBtnClick", 500, 110);
            Back(page, config, "Hide");

            page = Page("TermsOfUse", "Termos de uso");
            TermsOfUseController terms = page.AddComponent<TermsOfUseController>();
            config._termsOfUse = page.GetComponent<PageAnim>();
            terms._scrollRect = Img("Scroll", page.transform, 0, -40, 720, 1000).gameObject.AddComponent<ScrollRect>();
            // Content 4000 high holds four 960-high labels 1000 apart, centered at y 1500, 500,
            // -500 and -1500.
            terms._scrollRect.content = Top(Rect("Content", terms._scrollRect.transform, 0, 0, 720, 4000));
            terms._scrollRect.onValueChanged.AddPersistentListener(terms, "OnScrollPositionChanged");
            terms._pages = new GameObject[4];
            for (int i = 0; i < 4; i++)
            {
                terms._pages[i] = Label("Page" + (i + 1), terms._scrollRect.content, "Termos de uso, parte " + (i + 1) + ": o uso do aplicativo e da assinatura segue estas condições.", 0, 1500 - 1000 * i, 680, 960).gameObject;
                // Only the first two parts start active.
                terms._pages[i].SetActive(i < 2);
            }
            Back(page, config._termsOfUse, "Hide");
            return config;
        }

        // An SMS controller with its screens (inactive children named after its fields) and their buttons.
        static T Sms<T>(string name, GameObject page, ConfigController config, string giveUp, bool automatic) where T : MonoBehaviour
        {
            // T is only known as a MonoBehaviour, so its fields are filled by name through Set.
            T sms = Img(name, page.transform, 0, 0, 720, 1280).gameObject.AddComponent<T>();
            Set(sms, "_subscriptionManager", subscriptions);
            Set(sms, "_configController", config);
            string[] screens = { "AutoVerifyNumber", "EnterNumber", "VerifyNumber", "AutoVerifyPINCode", "EnterPINCode", "VerifyPINCode", "VerifyNumberError", "VerifyPINError" };
            foreach (string screen in screens)
            {
                // Without automatic the two Auto screens are skipped, and their fields are left
                // unset.
                if (!automatic && screen.StartsWith("Auto"))
                {
                    continue;
                }
                Transform s = Img(screen, sms.transform, 0, 0, 640, 700).transform;
                // The field name comes from the screen name: VerifyNumberError gives
                // _verifyNumberError and AutoVerifyPINCode gives _autoVerifyPINCode.
                Set(sms, "_" + char.ToLower(screen[0]) + screen.Substring(1), s.gameObject);
                switch (screen)
                {
                    case "AutoVerifyNumber":
                        Label("Info", s, "Verificando o número do seu celular", 0, 200);
                        Set(sms, "_autoVerifiedNumber", Label("Number", s, "", 0, 100));
                        break;
                    case "EnterNumber":
                        Label("Info", s, "Digite o número do seu celular com DDD", 0, 200);
                        InputField phone = Field("Phone", s, 80);
                        // The PhoneFormatter, not the InputField, goes into _phone, and the
                        // field's changes are sent to its PhoneChanged.
                        Set(sms, "_phone", phone.gameObject.AddComponent<PhoneFormatter>());
                        phone.onValueChange.AddPersistentListener(phone.GetComponent<PhoneFormatter>(), "PhoneChanged");
                        Btn("SendButton", s, "Enviar", 0, -100, sms, "OnSendNumberBtnClick");
                        Btn("CloseButton", s, "X", 270, 300, sms, "OnCloseBtnClick", 80, 80);
                        break;
                    case "EnterPINCode":
                        Label("Info", s, "Digite o PIN que você recebeu por SMS", 0, 200);
                        Set(sms, "_pinCode", Field("PIN", s, 80));
                        Btn("SendButton", s, "Enviar", 0, -100, sms, "OnSendPINNumberBtnClick");
                        break;
                    case "VerifyNumberError":
                    // Both error screens share a try-again button and a give-up button whose
                    // method comes from the caller.
                    case "VerifyPINError":
                        Label("Info", s, screen == "VerifyPINError" ? "Não foi possível confirmar a assinatura" : "Número inválido", 0, 200);
                        Btn("TryAgainButton", s, "Tentar de novo", 0, 0, sms, "OnTryAgainAddNumber");
                        Btn("GiveUpButton", s, "Desistir", 0, -150, sms, giveUp);
                        break;
                    default:
                        // Default covers VerifyNumber, AutoVerifyPINCode and VerifyPINCode: the
                        // Auto one waits for the SMS, VerifyPINCode contains PIN, and VerifyNumber
                        // falls through to the number text.
                        Label("Info", s, screen == "AutoVerifyPINCode" ? "Aguardando o SMS com o PIN" : screen.Contains("PIN") ? "Verificando o PIN" : "Verificando o número", 0, 200);
                        Img("Spinner", s, 0, 0, 80, 80).gameObject.AddComponent<SpinnerAnim>();
                        break;
                }
                // Every screen starts inactive, and then so does the whole controller.
                s.gameObject.SetActive(false);
            }
            sms.gameObject.SetActive(false);
            return sms;
        }

        static void Set(object target, string field, object value)
        {
            // GetField without binding flags finds only public fields; an unknown or non-public
            // name gives null, so the SetValue call throws, and a value of the wrong type makes
            // SetValue throw ArgumentException.
            target.GetType().GetField(field).SetValue(target, value);
        }
    }
}
