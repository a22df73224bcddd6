/*
 * Plays the connect-the-stars game through touch commands: Open starts a paid app and enters the
 * game, Level finds the level in view, At turns a dot into screen pixels, and Drag moves a touch
 * between them while Line reads how much of the controller's private line is drawn. The tests
 * follow a full level with its tints, scales, sounds and image fade. They also check that only a
 * drag back to the first star finishes, that levels wrap with Forward and Backward, and that a
 * touch starting away from the stars draws nothing.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Vectrosity;
using Xunit;

namespace ObviZo.Tests
{
    public class ConnectDotsTests
    {
        /// <summary>
        /// Next is the tint of the star to reach next and Complete the tint of a star already
        /// reached; a new level shows star 0 Complete and star 1 Next.
        /// </summary>
        static readonly Color Next = new Color(1f, 0.9f, 0.3f, 1f), Complete = new Color(1f, 0.8f, 0f, 1f);

        // Paid, through the games page into the game.
        static void Open()
        {
            Game.Start();
            Subscription.ActiveSubscriptions.Add("com.talsatec.br.DranevioGogos.semanal.1");
            Game.Do("tap Canvas/Newsstand/GamesButton", "wait 1", "tap Canvas/Games/ConnectGameButton", "wait 1");
        }

        // The level shown: the active one at x = 0.
        static string Level()
        {
            // Single fails when no level, or more than one, is active at x = 0, so every helper
            // built on Level also checks that exactly one level is in view.
            return Enumerable.Range(1, 3).Select(i => "Levels/Level" + i).Single(p => Game.Active(p) && Game.Get<Transform>(p).position.x == 0);
        }

        static string Star(int i)
        {
            // i counts from 0 while the dots are named from Dot1, so Star(0) is Dot1's star.
            return Level() + "/Dot" + (i + 1) + "/StarPrefab(Clone)";
        }

        static int Dots()
        {
            // Reads the array of the level in view, so n follows level changes.
            return Game.Get<ConnectDotsLevel>(Level()).Dots.Length;
        }

        // A star's screen position (the camera shows 1280 pixels for 3.2 world units).
        static Vector2 At(int i)
        {
            Vector3 p = Game.Get<Transform>(Level() + "/Dot" + (i + 1)).position;
            // 1280 / 3.2 gives 400 pixels a unit, which is the same as dividing by 0.0025, and the
            // world origin sits at (360, 640); a dot at (0.5, -1) is touched at (560, 240).
            return new Vector2(360 + p.x / 0.0025f, 640 + p.y / 0.0025f);
        }

        // Touch at a, move in 20 pixel steps to b, lift; gives the most line points drawn on the way.
        static int Drag(Vector2 a, Vector2 b)
        {
            // A 50 pixel drag gives Ceiling(2.5) = 3 steps of about 16.7 pixels; a drag of zero
            // length gives n = 0, so it only touches and lifts and returns 0.
            int most = 0, n = (int)Math.Ceiling((b - a).magnitude / 20);
            Game.Do($"touch {(int)a.x} {(int)a.y}");
            for (int i = 1; i <= n; i++)
            {
                Vector2 p = a + (b - a) * ((float)i / n);
                // Positions are cut to whole pixels, and Line is read after every move, so points
                // drawn during the drag count even if the line changes at lift.
                Game.Do($"move {(int)p.x} {(int)p.y}");
                most = Math.Max(most, Line());
            }
            Game.Do("lift");
            return most;
        }

        static int Line()
        {
            // line is a private instance field of the controller on the Game object, so it is read
            // through reflection.
            object line = typeof(ConnectDotsGameController).GetField("line", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game.Get<ConnectDotsGameController>("Game"));
            // Counts the points that differ from Vector3.zero, so 0 means nothing has been drawn.
            return ((VectorLine)line).points3.Count(p => p != Vector3.zero);
        }

        static bool Playing(string clip)
        {
            // True when any audio source is playing a clip of that name.
            return Game.Get<AudioManager>("AudioManager")._sources.Any(s => s.isPlaying && s.clip.name == clip);
        }

        static Color Tint(int star)
        {
            return Game.Get<UISprite>(Star(star)).color;
        }

        static float Alpha(int image)
        {
            // Reads the alpha of Image01 or Image02 under the level's Image object.
            return Game.Get<UITexture>(Level() + "/Image/Image0" + image).color.a;
        }

        // One frame at a time, up to 5 seconds, until done.
        static bool Until(Func<bool> done)
        {
            // At most 150 frames; done is checked before each frame and once more at the end.
            for (int i = 0; i < 150 && !done(); i++)
            {
                Game.Do("wait 0");
            }
            return done();
        }

        static bool Completed()
        {
            return Game.Get<ConnectDotsLevel>(Level()).Completed;
        }

        [Fact]
        public void PlaysALevelToItsEndThenChangesLevelAndGoesBackToMain()
        {
            Open();
            Assert.Equal("Ligue as Estrelas", Game.Get<UILabel>("Game/Title").text);
            Assert.True(Playing("ConnectDotsIntro"));
            string level = Level();
            int n = Dots();
            // Each star sits at its dot's position.
            Assert.All(Enumerable.Range(0, n), i => Assert.Equal(Game.Get<Transform>(level + "/Dot" + (i + 1)).position, Game.Get<Transform>(Star(i)).position));
            Assert.Equal(new[] { Complete, Next }, new[] { Tint(0), Tint(1) });
            // Drags each star to the next; every drag must add line points, turn the star reached
            // Complete, scale it above 1 and play Star0 followed by its one-based number.
            for (int i = 0; i < n - 1; i++)
            {
                int drawn = Line();
                Drag(At(i), At(i + 1));
                Assert.True(Line() > drawn);
                Assert.Equal(Complete, Tint(i + 1));
                Assert.True(Game.Get<Transform>(Star(i + 1)).localScale.x > 1);
                Assert.True(Playing("Star0" + (i + 1)));
            }
            // The closing drag goes from the last star back to the first, which completes the
            // level and plays the last star's sound.
            Drag(At(n - 1), At(0));
            Assert.True(Completed());
            Assert.True(Playing("Star0" + n));
            // 1.6 seconds later the stars are hidden and the finish sound plays while the images
            // fade.
            Game.Do("wait 1.6");
            Assert.False(Game.Active(Star(0)));
            Assert.True(Playing("DrawingFinish"));
            string image = level + "/Image", sound = Game.Get<ConnectDotsImageController>(image)._soundName;
            // Image01 is still part way through fading; Image02 then reaches full alpha with the
            // animation and the image's sound playing, and in the end Image01 is shown and Image02
            // hidden.
            Assert.InRange(Alpha(1), 0.01f, 0.5f);
            Assert.True(Until(() => Alpha(2) == 1));
            Assert.True(Game.Get<Animation>(image).isPlaying);
            Assert.True(Playing(sound));
            Assert.True(Until(() => Alpha(1) == 1 && Alpha(2) == 0));

            // Pressing the finished image shows Image02 and replays its sound; releasing it goes
            // back to Image01.
            Game.Do("wait 1", "press " + image, "wait 0.2");
            Assert.True(Playing(sound));
            Assert.Equal(new[] { 0f, 1f }, new[] { Alpha(1), Alpha(2) });
            Game.Do("release " + image, "wait 0.2");
            Assert.Equal(new[] { 1f, 0f }, new[] { Alpha(1), Alpha(2) });

            // The background keeps moving: the comet is below 1.5 and partly transparent, and at
            // least one of the four stars is visible.
            Assert.True(Game.Get<Transform>("Background/Comets/Comet").position.y < 1.5f && Game.Get<UISprite>("Background/Comets/Comet").color.a < 1);
            Assert.Contains(Enumerable.Range(1, 4), i => Game.Get<UISprite>("Background/Stars/Star" + i).color.a > 0);

            // A level change takes four seconds. The new level starts with no line and new tints,
            // and going back finds the old level still finished, its image active and its stars
            // hidden.
            Game.Do("tap Game/Forward", "wait 4");
            Assert.NotEqual(level, Level());
            Assert.False(Game.Active(level));
            Assert.Equal(0, Line());
            Assert.Equal(new[] { Complete, Next }, new[] { Tint(0), Tint(1) });
            Game.Do("tap Game/Backward", "wait 4");
            Assert.Equal(level, Level());
            Assert.True(Game.Active(image));
            Assert.False(Game.Active(Star(0)));

            // Escape and the back button both play Back and hide the game, and after a second the
            // games page is in PageShown.
            Game.Do("key escape", "wait 0.1");
            Assert.True(Playing("Back"));
            Assert.False(Game.Active("Game"));
            Game.Do("wait 1");
            Assert.True(Game.Get<Animator>("Canvas/Games").GetCurrentAnimatorStateInfo(0).IsName("PageShown"));
            Game.Do("tap Canvas/Games/ConnectGameButton", "wait 1", "tap Game/BackButton");
            Assert.True(Playing("Back"));
            Assert.False(Game.Active("Game"));
            Game.Do("wait 1");
            Assert.True(Game.Get<Animator>("Canvas/Games").GetCurrentAnimatorStateInfo(0).IsName("PageShown"));
            Game.NoErrors();
        }

        [Fact]
        public void AfterTheLastStarOnlyTheFirstFinishes()
        {
            Open();
            int n = Dots();
            for (int i = 0; i < n - 1; i++)
            {
                Drag(At(i), At(i + 1));
            }
            int drawn = Line();
            // With every line but the last drawn, a drag from the last star to star 1 neither
            // completes the level nor adds points; only the drag to star 0 does.
            Drag(At(n - 1), At(1));
            Assert.False(Completed());
            Assert.Equal(drawn, Line());
            Drag(At(n - 1), At(0));
            Assert.True(Completed());
            Game.NoErrors();
        }

        [Theory]
        [InlineData("Forward")]
        [InlineData("Backward")]
        public void LevelsWrapAround(string button)
        {
            Open();
            string first = Level();
            // With three levels, three taps visit each level once and end on the first, in either
            // direction.
            string[] seen = new string[3];
            for (int i = 0; i < 3; i++)
            {
                Game.Do("tap Game/" + button, "wait 4");
                seen[i] = Level();
                Assert.Equal(new[] { Complete, Next }, new[] { Tint(0), Tint(1) });
            }
            Assert.Equal(3, seen.Distinct().Count());
            Assert.Equal(first, seen[2]);
            Game.NoErrors();
        }

        [Fact]
        public void ATouchAwayFromTheStarsDrawsNothing()
        {
            Open();
            // The drag starts at the screen centre, the world origin, not at a star, so no point
            // is drawn at any step and star 1 keeps its Next tint.
            Assert.Equal(0, Drag(new Vector2(360, 640), At(1)));
            Assert.Equal(0, Line());
            Assert.Equal(Next, Tint(1));
            Game.NoErrors();
        }
    }
}
