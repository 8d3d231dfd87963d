/*
 * Tests localized text, subtitles and font handling against language files written into a
 * Resources folder beside the test assembly. GetIn swaps the UI culture, optionally writes a
 * temporary language file, and clears the LocalizationManager singleton so that the next read
 * rebuilds it under that culture and file. It then restores the culture and deletes the file. The
 * scene tests check that LocalizeTextMeshPro replaces label text after a frame, and that a
 * FontManager outlives a scene load while a label does not. The subtitle tests share
 * LoadSubtitles, which registers a subtitle prefab and then times fades and forced replacements
 * with Run.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The language file, localized labels, subtitles and fonts.
    /// </summary>
    public class TextTests : GameTest
    {
        private static string ResourceFile(string inName)
        {
            // Files are found by name with a .txt extension under the test output's Resources
            // folder; for example "French" gives Resources/French.txt beside the test assembly.
            return Path.Combine(AppContext.BaseDirectory, "Resources", inName + ".txt");
        }

        /// <summary>
        /// Reads one key with the given culture as the system language; the given file, if any, is
        /// there only for that read.
        /// </summary>
        private static string GetIn(string inCulture, string inKey, string inFile = null, string inText = null)
        {
            // Saved so the finally block can restore the process-wide UI culture even if Get
            // throws; otherwise later tests would read keys in the wrong language.
            CultureInfo before = CultureInfo.CurrentUICulture;
            try
            {
                CultureInfo.CurrentUICulture = new CultureInfo(inCulture);
                if (inFile != null)
                {
                    File.WriteAllText(ResourceFile(inFile), inText);
                }
                // Clearing the singleton makes the next Instance access build a fresh manager, so
                // it sees the culture and file just set rather than whatever an earlier test
                // loaded.
                ClearInstance(typeof(LocalizationManager));
                return LocalizationManager.Instance.Get(inKey);
            }
            finally
            {
                CultureInfo.CurrentUICulture = before;
                if (inFile != null)
                {
                    // Removed after the read so that a file written for one test cannot answer
                    // another culture's lookup.
                    File.Delete(ResourceFile(inFile));
                }
            }
        }

        [Fact]
        public void LanguageFileFollowsTheSystemLanguageAndFallsBackToEnglish()
        {
            // Only the French file is written, and only for this read; German and Brazilian
            // Portuguese get no file here, so both are expected to give the English text.
            Assert.Equal("La porte est fermée.", GetIn("fr-FR", "BathroomDoorLocked", "French", "BathroomDoorLocked=La porte est fermée.\n"));
            Assert.Equal("The door is locked.", GetIn("de-DE", "BathroomDoorLocked"));
            Assert.Equal("The door is locked.", GetIn("pt-BR", "BathroomDoorLocked"));
        }

        /// <summary>
        /// A missing key reads as null; a value keeps a second '='; a line with none, and a CRLF
        /// file's empty lines, are skipped.
        /// </summary>
        [Fact]
        public void MissingKeysAndExtraSeparatorsFollowTheFileRules()
        {
            Assert.Null(GetIn("en-US", "NoSuchKey"));
            // Tracing the Spanish file: "Other=x" is a different key, "No separator" has no '='
            // and is skipped, and "Key=A=B" splits at its first '=', giving "A=B" with no trailing
            // carriage return.
            Assert.Equal("A=B", GetIn("es-ES", "Key", "Spanish", "Other=x\r\nNo separator\r\nKey=A=B\r\n"));
        }

        [Fact]
        public void LabelsAreLocalizedAndTheFontManagerRegistersAndStays()
        {
            TMPro.TextMeshPro label = null;
            TMPro.TextMeshPro overridden = null;
            FontManager fonts = null;
            Load("Menu", () =>
            {
                label = Make("Label").AddComponent<TMPro.TextMeshPro>();
                // The label's own text is the key; after a frame it should be replaced by the
                // looked-up value.
                label.text = "BathroomDoorLocked";
                label.gameObject.AddComponent<LocalizeTextMeshPro>();
                overridden = Make("Overridden").AddComponent<TMPro.TextMeshPro>();
                // The override field names a different key, so this label shows the SinkTurnedOn
                // text rather than anything taken from its own text.
                Add<LocalizeTextMeshPro>(overridden.gameObject, ("_LocalizationTagOverride", "SinkTurnedOn"));
                fonts = Make("Fonts").AddComponent<FontManager>();
            });
            // The font manager is already registered when loading ends, before any frame has run.
            Assert.Same(fonts, ChangeFont.Instance.FontManager);
            Host.Frame(FrameTime);
            Assert.Equal("The door is locked.", label.text);
            Assert.Equal("Water runs. The mirror fogs up.", overridden.text);

            // After another scene loads, the FontManager object must still exist, while the
            // ordinary label is destroyed; Unity's overloaded null comparison reports destroyed
            // objects as null.
            Load("Other", () => { });
            Assert.True(fonts != null);
            Assert.True(label == null);
        }

        private static SubtitleManager LoadSubtitles()
        {
            SubtitleManager subtitles = null;
            Load("Room", () =>
            {
                GameObject prefab = Make("Subtitle");
                prefab.AddComponent<TMPro.TextMeshPro>();
                Host.RegisterPrefab("Subtitle", prefab);
                // The prefab becomes the inspection text template and the "Below" transform the
                // default position; both private fields are set by name.
                subtitles = Add<SubtitleManager>(Make("Subtitles"), ("_InspectionTextPrefab", prefab), ("_DefaultObjectSubtitlePosition", Make("Below").transform));
            });
            Host.Frame(FrameTime);
            return subtitles;
        }

        [Fact]
        public void SubtitleShowsFadesOutAfterItsTimeAndAForcedOneReplacesIt()
        {
            SubtitleManager subtitles = LoadSubtitles();

            Assert.True(subtitles.TryShowSubtitle("BathroomDoorLocked", 1f));
            GameObject first = GameObject.Find("Subtitle(Clone)");
            TMPro.TextMeshPro text = first.GetComponent<TMPro.TextMeshPro>();
            Assert.Equal("The door is locked.", text.text);
            // A face dilate of -1 hides the glyphs at the start of the fade-in; at 1.2 s it is
            // between -0.11 and 0.01, so the text is almost fully visible.
            Assert.Equal(-1f, text.renderer.material.GetFloat("_FaceDilate"));
            Run(1.2f);
            Assert.InRange(text.renderer.material.GetFloat("_FaceDilate"), -0.11f, 0.01f);
            // A request that is not forced fails while another subtitle is still up.
            Assert.False(subtitles.TryShowSubtitle("SinkTurnedOn", 1f));
            Run(2.4f);
            // At 3.6 s in total, the 1 s subtitle has faded out and its instance is deactivated.
            Assert.False(first.activeSelf);

            Assert.True(subtitles.TryShowSubtitle("BathroomDoorLocked", 2f));
            GameObject second = GameObject.Find("Subtitle(Clone)");
            // The fourth argument forces this subtitle in, and the instance it replaces is
            // deactivated at once.
            Assert.True(subtitles.TryShowSubtitle("SinkTurnedOn", 0f, null, true));
            Assert.False(second.activeSelf);
            // Shown with time 0, it stays: the replaced one's fade-in, stopped, cannot time it out.
            Run(4f);
            Assert.Equal("Water runs. The mirror fogs up.", GameObject.Find("Subtitle(Clone)").GetComponent<TMPro.TextMeshPro>().text);
        }

        /// <summary>
        /// A subtitle hidden while it fades in, shows or fades out, by leaving the object or by a forced one,
        /// takes its fades with it: the next subtitle, shown to stay, stays.
        /// </summary>
        [Fact]
        public void HiddenSubtitlesFadesDoNotReachTheNextOne()
        {
            SubtitleManager subtitles = LoadSubtitles();
            // Each wait hides the first subtitle in a different phase: 0.3 s falls in the fade-in,
            // 1.5 s while it is shown, and 2.4 s in the fade-out.
            foreach (float shownFor in new[] { 0.3f, 1.5f, 2.4f })
            {
                subtitles.TryShowSubtitle("BathroomDoorLocked", 1f);
                Run(shownFor);
                // Leaving the examined object hides the current subtitle part way through.
                GameInstance.Instance.HandleLeavingObjectExamined("Box");
                Assert.True(subtitles.TryShowSubtitle("SinkTurnedOn", 0f));
                Run(3f);
                Assert.NotNull(GameObject.Find("Subtitle(Clone)"));
                // Clears the subtitle that stayed, so the next round starts with nothing shown.
                subtitles.ImmediateFadeOut();
            }

            // The last case hides the subtitle during its fade-out by forcing a new one instead of
            // leaving the object.
            subtitles.TryShowSubtitle("BathroomDoorLocked", 1f);
            Run(2.4f);
            Assert.True(subtitles.TryShowSubtitle("SinkTurnedOn", 0f, null, true));
            Run(3f);
            Assert.NotNull(GameObject.Find("Subtitle(Clone)"));
        }
    }
}
