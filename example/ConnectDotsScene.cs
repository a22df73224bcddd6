/*
 * Builds the connect-the-dots scene in code: an orthographic camera, an AudioManager holding every
 * clip the scene plays, three levels of dots with an image each, an inactive star template, the
 * game controller wired to all of these with its buttons and title, and a background of comets and
 * stars. The dot tables are read two floats at a time, so each level's dot count and its Star
 * sound names follow from a table's length. Add makes each object at a local position under an
 * optional parent, and Clip makes mono clips of a given length.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Example
{
    // What the editor's ConnectDotsGame scene would hold.
    public static class ConnectDotsScene
    {
        /// <summary>
        /// Indexed by level like dots: level l's sound, clip and animation are all named images[l],
        /// so this array needs an entry for every level in dots.
        /// </summary>
        private static readonly string[] images = { "Rocket", "Fish", "House" };

        // Each level's dots: x, y pairs in world units (the camera shows x -0.9..0.9, y -1.6..1.6).
        private static readonly float[][] dots =
        {
            new float[] { 0f, 0.8f, 0.55f, 0.2f, 0.35f, -0.6f, -0.35f, -0.6f, -0.55f, 0.2f },
            new float[] { 0f, 0.9f, 0.6f, 0f, 0f, -0.9f, -0.6f, 0f },
            new float[] { 0f, 1f, 0.6f, 0.3f, 0.6f, -0.8f, -0.6f, -0.8f, -0.6f, 0.3f }
        };

        public static void Build()
        {
            GameObject cameraObject = new GameObject("Camera");
            // At z -10 the camera sits in front of the objects at z 0 and the levels at z 1; an
            // orthographic size of 1.6 is half the visible height.
            cameraObject.transform.position = new Vector3(0f, 0f, -10f);
            Camera camera = cameraObject.AddComponent<Camera>();
            camera.orthographic = true;
            camera.orthographicSize = 1.6f;

            // Before the controller: its OnEnable plays the intro through AudioManager.Instance.
            AudioManager audio = new GameObject("AudioManager").AddComponent<AudioManager>();
            List<AudioClip> clips = new List<AudioClip>();
            foreach (string sound in new[] { "ConnectDotsIntro", "Back", "DrawingFinish", "Star01", "Star02", "Star03", "Star04", "Star05" })
            {
                // The intro clip is 3 seconds long and every other clip 0.5 seconds.
                clips.Add(Clip(sound, sound == "ConnectDotsIntro" ? 3f : 0.5f));
            }

            Transform levelsRoot = new GameObject("Levels").transform;
            ConnectDotsLevel[] levels = new ConnectDotsLevel[dots.Length];
            for (int l = 0; l < dots.Length; l++)
            {
                ConnectDotsLevel level = Add<ConnectDotsLevel>("Level" + (l + 1), levelsRoot, 0f, 0f);
                level.transform.localPosition = new Vector3(0f, 0f, 1f);
                // Two floats per dot, so a table of 10 floats gives 5 dots and one of 8 gives 4.
                level._dots = new ConnectDotsDot[dots[l].Length / 2];
                for (int d = 0; d < level._dots.Length; d++)
                {
                    level._dots[d] = Add<ConnectDotsDot>("Dot" + (d + 1), level.transform, dots[l][2 * d], dots[l][2 * d + 1]);
                    // Dot d plays StarNN with NN = d + 1, e.g. the fifth dot plays Star05; the
                    // clip list above holds only Star01 to Star05, so no level can have more than
                    // five dots with a clip to play.
                    level._dots[d]._soundName = "Star0" + (d + 1);
                }

                ConnectDotsImageController image = Add<ConnectDotsImageController>("Image", level.transform, 0f, 0f);
                image._image01Sprite = Add<UITexture>("Image01", image.transform, 0f, 0f);
                image._image02Sprite = Add<UITexture>("Image02", image.transform, 0f, 0f);
                image._soundName = images[l];
                // Each image's clip is one second long and named after the image, so it is added
                // after the eight fixed clips, in level order.
                clips.Add(Clip(images[l], 1f));
                image.gameObject.AddComponent<Animation>().clip = new AnimationClip { name = images[l], length = 1f };
                level._connectDotsImageController = image;
                levels[l] = level;
            }
            // Set after the level loop so the array also holds the image clips, and before the
            // game controller below is added.
            audio._clips = clips.ToArray();

            ConnectDotsStarController star = Add<ConnectDotsStarController>("StarPrefab", null, 0f, 0f);
            star._sprite = star.gameObject.AddComponent<UISprite>();
            // Left inactive; the controller receives it only as its star template.
            star.gameObject.SetActive(false);

            ConnectDotsGameController game = Add<ConnectDotsGameController>("Game", null, 0f, 0f);
            game._camera = camera;
            game._levels = levels;
            game._starControllerPrefab = star;
            // The curve falls from 1 at time 0 to 0.5 at time 1.
            game._levelAnimationCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0.5f));
            // The inspector's value: the code compares it with world units, not pixels (0.03 is 12 pixels here).
            game.minPixelMove = 0.03f;

            game._backButton = Add<BackButton>("BackButton", game.transform, -0.7f, 1.45f);
            game._backButton._sprite = game._backButton.gameObject.AddComponent<UISprite>();
            // A click on the back button is sent by name to OnBackButtonClick on the Game object.
            UIButtonMessage message = game._backButton.gameObject.AddComponent<UIButtonMessage>();
            message.target = game.gameObject;
            message.functionName = "OnBackButtonClick";

            game._backwardButton = Add<Clickable>("Backward", game.transform, -0.65f, -1.35f);
            game._backwardButton.gameObject.AddComponent<UISprite>();
            game._forwardButton = Add<Clickable>("Forward", game.transform, 0.65f, -1.35f);
            game._forwardButton.gameObject.AddComponent<UISprite>();
            game._title = Add<UILabel>("Title", game.transform, 0f, 1.3f);

            Transform background = new GameObject("Background").transform;
            ConnectDotsBackgroundCometsController comets = Add<ConnectDotsBackgroundCometsController>("Comets", background, 0f, 0f);
            comets._comet = Add<ConnectDotsComet>("Comet", comets.transform, 0f, 1.5f);
            comets._comet._commetSprite = comets._comet.gameObject.AddComponent<UISprite>();
            ConnectDotsBackgroundStarsController stars = Add<ConnectDotsBackgroundStarsController>("Stars", background, 0f, 0f);
            stars._stars = new UISprite[4];
            for (int i = 0; i < stars._stars.Length; i++)
            {
                // The four stars sit at x 0.7, 0.25, -0.2 and -0.65 and alternate between y 1.1
                // and -1.1.
                stars._stars[i] = Add<UISprite>("Star" + (i + 1), stars.transform, 0.7f - 0.45f * i, i % 2 == 0 ? 1.1f : -1.1f);
                // Alpha 0: every star starts fully transparent.
                stars._stars[i].color = new Color(1f, 1f, 1f, 0f);
            }
        }

        private static T Add<T>(string name, Transform parent, float x, float y) where T : Component
        {
            GameObject gameObject = new GameObject(name);
            if (parent != null)
            {
                gameObject.transform.SetParent(parent);
            }
            // With no parent the local position is the world position, and z is always 0 here.
            gameObject.transform.localPosition = new Vector3(x, y, 0f);
            return gameObject.AddComponent<T>();
        }

        private static AudioClip Clip(string name, float seconds)
        {
            // Mono at 44100 Hz, so the length in samples is 44100 times the seconds, truncated: 3
            // s gives 132300 and 0.5 s gives 22050.
            return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false, false);
        }
    }
}
