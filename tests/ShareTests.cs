/*
 * Shares the sticker and Gogo albums. Save builds a user.save with chosen counters, and Share
 * opens an album and presses Share; the tests then read the rendered message, the image stored by
 * the Cloudinary server and the parameters given to the Facebook dialog. They cover the dialog
 * texts and timing, the message forms for repeated and missing items, and a failed upload followed
 * by a share that works.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Prime31;
using Syvelix.ObviZo;
using UnityEngine.UI;
using Xunit;

namespace ObviZo.Tests
{
    public class ShareTests
    {
        const string Items = "Canvas/StickerAlbum/Scroll/Content/SinglePortrait(Clone)", Dialog = "Canvas/DialogBox/Basic/";

        // user.save with every sticker and Gogo counted once, then `set` ("12=3 03=0") changes some of the album's; 0 is missing.
        static string Save(string album, string set)
        {
            // Stickers 01 to 28 and Gogos 01 to 06, each counted once.
            Dictionary<string, int> s = Enumerable.Range(1, 28).ToDictionary(i => "sticker_" + i.ToString("00"), i => 1);
            Dictionary<string, int> g = Enumerable.Range(1, 6).ToDictionary(i => "gogo_" + i.ToString("00"), i => 1);
            // "12=3 03=0" sets sticker_12 to 3 and sticker_03 to 0; with an empty set every item
            // stays at 1.
            foreach (string[] kv in set.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=')))
            {
                (album == "GogoAlbum" ? g : s)[(album == "GogoAlbum" ? "gogo_" : "sticker_") + kv[0]] = int.Parse(kv[1]);
            }
            // Counters of 0 are left out of the JSON, which makes those items missing.
            return JsonSerializer.Serialize(new { hasInstalledOnKiwi = false, stickerCounters = s.Where(p => p.Value > 0).ToDictionary(), gogoCounters = g.Where(p => p.Value > 0).ToDictionary() });
        }

        static void Share(string album)
        {
            // Cleared first, so a share that never reaches Facebook leaves it null.
            FacebookAndroid.LastDialogParameters = null;
            Game.Do("tap Canvas/Newsstand/" + (album == "GogoAlbum" ? "MyGogosButton" : "AlbumButton"), "wait 1", "tap Canvas/" + album + "/ShareButton");
        }

        [Fact]
        public void SharesCountedItemsThroughCloudinaryAndFacebook()
        {
            Game.Start();
            // Plus is tapped twice on the first portrait and once on the second ([1]), so 01 is
            // held twice, 02 once, and 03 to 28 are missing; Range(3, 26) yields 03 through 28.
            Game.Do("tap Canvas/Newsstand/AlbumButton", "wait 1", "tap " + Items + "/Plus", "tap " + Items + "/Plus", "tap " + Items + "[1]/Plus");
            Share("StickerAlbum");
            Assert.Equal("Compartilhando no Facebook", Game.Text(Dialog + "Content"));
            Assert.True(Game.Get<Image>(Dialog + "Activity").enabled);
            Game.Do("wait 1");
            Assert.Equal("Tenho figurinhas repetidas: 01. Preciso das figurinhas: " + string.Join(", ", Enumerable.Range(3, 26).Select(i => i.ToString("00"))),
                Game.Text("ShareRenderer/ShareCanvas/Message"));
            Dictionary<string, string> p = FacebookAndroid.LastDialogParameters;
            // The picture URL's path is the key under which the Cloudinary server stored the
            // upload.
            byte[] png = Servers.CloudinaryServer.Images[new Uri(p["picture"]).AbsolutePath];
            // Compares the first four bytes, the start of the PNG signature, and bytes 16 to 19,
            // the IHDR width field, with the expected bytes.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0, 0, 2, 0x58 }, png.Take(4).Concat(png.Skip(16).Take(4)));
            Assert.Contains("[FacebookIntegration] Image URL:" + p["picture"], Game.Log.ToString());
            Assert.Equal("promo.example/lp/gogos/default|Talsatec Cytera Gogos|Baixe agora na App Store e Google Play|Organize suas figurinhas e Gogos!",
                string.Join("|", p["link"], p["name"], p["caption"], p["description"]));
            // After the one-second wait the share has ended: the success text shows without the
            // spinner, is still up one second later and is gone after the next.
            Assert.Equal("Publicado com sucesso", Game.Text(Dialog + "Content"));
            Assert.False(Game.Get<Image>(Dialog + "Activity").enabled);
            Game.Do("wait 1");
            Assert.True(Game.Active("Canvas/DialogBox"));
            Game.Do("wait 1");
            Assert.False(Game.Active("Canvas/DialogBox"));
            Game.NoErrors();
        }

        // ExtractImageName keeps the name's last letters and digits; the three forms, the Gogo words, and nothing to share.
        [Theory]
        [InlineData("StickerAlbum", "01=2 12=3 03=0 21=0", "Tenho figurinhas repetidas: 01, 12. Preciso das figurinhas: 03, 21")]
        [InlineData("StickerAlbum", "12=9", "Eu tenho figurinhas repetidas: 12")]
        [InlineData("StickerAlbum", "05=0 21=0", "Eu preciso das figurinhas: 05, 21")]
        [InlineData("GogoAlbum", "02=2 04=0", "Tenho Gogos repetidos: 02. Preciso dos Gogos: 04")]
        [InlineData("StickerAlbum", "", "")]
        public void MessageOfRepeatedAndMissingItems(string album, string set, string message)
        {
            Game.Start(Save(album, set));
            Share(album);
            // An empty message opens no dialog and leaves the Facebook parameters null.
            Assert.Equal(message != "", Game.Active("Canvas/DialogBox"));
            Game.Do("wait 1");
            Assert.Equal(message, Game.Text("ShareRenderer/ShareCanvas/Message"));
            Assert.Equal(message != "", FacebookAndroid.LastDialogParameters != null);
            Game.NoErrors();
        }

        [Fact]
        public void WrongSecretFailsAndTheNextShareRuns()
        {
            Game.Start(Save("StickerAlbum", "01=2"));
            Cloudinary cloudinary = Game.Get<Cloudinary>("FacebookIntegration");
            // With a wrong secret the upload fails, so the failure text shows and Facebook is
            // never reached.
            cloudinary._apiSecret = "not-the-account-secret";
            Share("StickerAlbum");
            Game.Do("wait 1");
            Assert.Equal("Falha no compartilhamento", Game.Text(Dialog + "Content"));
            Assert.Null(FacebookAndroid.LastDialogParameters);
            // With the secret put back, a share two seconds later works, so a failed share does
            // not block the next one.
            cloudinary._apiSecret = Example.MainScene.CloudinarySecret;
            Game.Do("wait 2", "tap Canvas/StickerAlbum/ShareButton", "wait 1");
            Assert.Equal("Publicado com sucesso", Game.Text(Dialog + "Content"));
        }
    }
}
