/*
 * Drives the photo page: the front camera preview with a frame cover, a shutter that asks for a
 * subscription, the check page that saves the snapshot to the data folder and the gallery, and how
 * the snapshot is built from the rotated camera image and the chosen frame. Shown reads a page's
 * animator state, while Camera and Snapshot read the textures of two RawImages.
 */
using System.IO;
using System.Linq;
using Syvelix.ObviZo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ObviZo.Tests
{
    public class PhotoTests
    {
        static bool Shown(string page)
        {
            return Game.Get<Animator>(page).GetCurrentAnimatorStateInfo(0).IsName("PageShown");
        }

        static WebCamTexture Camera()
        {
            return (WebCamTexture)Game.Get<RawImage>("Canvas/Camera/Photo").texture;
        }

        static Texture2D Snapshot()
        {
            return (Texture2D)Game.Get<RawImage>("Canvas/CheckPhoto/Snapshot").texture;
        }

        [Fact]
        public void CameraFramesGatedShutterSaveAndHide()
        {
            Game.Start();
            GogoCameraController controller = Game.Get<GogoCameraController>("Canvas/Camera");
            Game.Do("tap Canvas/Newsstand/PhotoButton", "wait 1");
            Assert.True(Shown("Canvas/Camera"));
            Assert.Contains("[GogoCamera] User authorized use of camera", Game.Log.ToString());
            Assert.Contains("[GogoCamera] Using camera: Front Camera", Game.Log.ToString());
            Assert.True(Camera().isPlaying);
            // The preview is turned 90 degrees about z, compared to three decimals.
            Assert.Equal(90f, Game.Get<RawImage>("Canvas/Camera/Photo").transform.localRotation.eulerAngles.z, 3);
            // Frame 0 covers the preview on opening; tapping Frame2 puts _frames[2] on the cover.
            Assert.Same(controller._frames[0], Game.Get<RawImage>("Canvas/Camera/Cover").texture);
            Game.Do("tap Canvas/Camera/Frame2");
            Assert.Same(controller._frames[2], Game.Get<RawImage>("Canvas/Camera/Cover").texture);

            // Without a subscription the shutter opens the Subscribe dialog and takes no snapshot.
            Game.Do("tap Canvas/Camera/Shutter", "wait 1");
            Assert.True(Game.Active("Canvas/DialogBox/Subscribe"));
            Assert.False(Shown("Canvas/CheckPhoto"));
            Assert.Null(Snapshot());
            Game.Do("tap Canvas/DialogBox/Subscribe/Close");

            Subscription.ActiveSubscriptions.Add("com.talsatec.br.DranevioGogos.semanal.1");
            Game.Do("tap Canvas/Camera/Shutter", "wait 1");
            Assert.False(Game.Active("Canvas/DialogBox"));
            Assert.True(Shown("Canvas/CheckPhoto"));
            Assert.Equal((480, 640), (Snapshot().width, Snapshot().height));
            Game.Do("tap Canvas/CheckPhoto/Accept");
            // Accept writes one gogophoto file into the data folder; the rest of its name is
            // reused in the gallery copy's name.
            string photo = Directory.GetFiles(Game.Data, "gogophoto*").Single();
            string date = Path.GetFileName(photo).Substring("gogophoto".Length);
            // Both files hold the snapshot encoded as PNG.
            Assert.Equal(Snapshot().EncodeToPNG(), File.ReadAllBytes(photo));
            Assert.Equal(File.ReadAllBytes(photo), File.ReadAllBytes(Path.Combine(Game.Data, "Gallery", "Foto Gogo " + date + ".png")));
            Assert.Equal("Sua foto foi salva em seu álbum", Game.Text("Canvas/DialogBox/Basic/Content"));
            // The saved message shows without the activity spinner, is still up at 1.8 seconds and
            // is gone by 2.3.
            Assert.False(Game.Get<Image>("Canvas/DialogBox/Basic/Activity").enabled);
            Game.Do("wait 1.8");
            Assert.True(Game.Active("Canvas/DialogBox"));
            Game.Do("wait 0.5");
            Assert.False(Game.Active("Canvas/DialogBox"));
            Assert.False(Shown("Canvas/CheckPhoto"));
            // The next photo takes the place of the last one, which is let go.
            Texture2D last = Snapshot();
            Game.Do("tap Canvas/Camera/Shutter", "wait 1");
            // Unity's == treats a destroyed object as null, so last reading null shows the earlier
            // snapshot was destroyed when the new one was taken.
            Assert.True(last == null && Snapshot() != null);
            Game.Do("tap Canvas/CheckPhoto/Retake", "wait 1");

            Game.Do("tap Canvas/Camera/Back", "wait 1");
            Assert.False(Shown("Canvas/Camera"));
            // Back hides the page and stops the camera.
            Assert.False(Camera().isPlaying);
            Game.NoErrors();
        }

        // The snapshot is the camera frame turned 90° (640x480 -> 480x640); the chosen frame, here a 48x64 texture
        // with a clear top half, a half-clear blue band and an opaque red bottom, is scaled to it and blended by its alpha.
        [Fact]
        public void SnapshotIsRotatedAndCoveredByTheScaledFrameByAlpha()
        {
            Game.Start();
            Subscription.ActiveSubscriptions.Add("com.talsatec.br.DranevioGogos.semanal.1");
            Texture2D frame = Game.Get<GogoCameraController>("Canvas/Camera")._frames[1];
            frame.Resize(48, 64);
            // SetPixels fills rows from the bottom: indices below 48*16 are the bottom 16 rows
            // (red), the next 16 rows are half-clear blue and the top 32 rows are clear.
            frame.SetPixels(Enumerable.Range(0, 48 * 64).Select(i => i < 48 * 16 ? Color.red : i < 48 * 32 ? new Color(0, 0, 1, 0.5f) : Color.clear).ToArray());
            Game.Do("tap Canvas/Newsstand/PhotoButton", "wait 1", "tap Canvas/Camera/Frame1", "tap Canvas/Camera/Shutter", "wait 1");
            Texture2D photo = Snapshot();
            Assert.Equal((480, 640), (photo.width, photo.height));
            // The frame keeps its size; only what is drawn into the snapshot is scaled.
            Assert.Equal((48, 64), (frame.width, frame.height));
            Color camera = Camera().GetPixels()[0];
            // Scaled by 10, those rows cover snapshot rows 0-159 red, 160-319 blue and 320-639
            // clear, so y = 500 shows the camera, y = 240 half camera and half blue, and y = 60
            // red.
            AssertColor(camera, photo.GetPixel(240, 500));
            // At alpha 0.5 the blend is camera * 0.5 + blue * 0.5, and blue * 0.5 is (0, 0, 0.5).
            AssertColor(camera * 0.5f + new Color(0, 0, 0.5f, 0), photo.GetPixel(240, 240));
            AssertColor(Color.red, photo.GetPixel(240, 60));
        }

        static void AssertColor(Color expected, Color actual)
        {
            // Only red, green and blue are compared, to three decimals; alpha is left out.
            Assert.Equal(expected.r, actual.r, 3);
            Assert.Equal(expected.g, actual.g, 3);
            Assert.Equal(expected.b, actual.b, 3);
        }
    }
}
