/*
 * Drives the game from typed commands. The constructor resets the engine, applies the screen size,
 * the optional seed and the prefs file, registers the scene builders, loads Home and steps one
 * frame. Run splits each line on spaces and dispatches on the first word: input commands feed
 * Input and then step one frame, while click hands the handler call to the next frame. Show
 * reports UI rectangles, text meshes, swipes, a character grid of sprites drawn by Picture, the
 * sounds heard since the last show, and the music state. The public quit flag is set from
 * Application.quitting, and Program's read loop stops on it.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// Does Unity's part: starts in the Home scene, runs frames of 1/60 s and turns typed commands
    /// into input, button clicks and a text picture of the screen.
    /// </summary>
    public class Game
    {
        /// <summary>
        /// Set only by the Application.quitting handler that the constructor adds; Program stops
        /// reading lines once it is true.
        /// </summary>
        public bool quit;

        public Game(int width = 1080, int height = 1920, int? seed = null, string prefs = null)
        {
            // Reset runs ahead of every other setup call, so the resolution, seed, prefs file and
            // scene registrations are all applied after it.
            Engine.Reset();
            Screen.SetResolution(width, height, true);
            // The random state is set only when a seed is given; with null it is left as it is.
            if (seed.HasValue) UnityEngine.Random.InitState(seed.Value);
            PlayerPrefs.UseFile(prefs);
            Application.quitting += () => quit = true;
            Scenes.Register();
            Engine.LoadScene(Units.HOME_SCENE);
            // Steps one frame, so the first command finds Home after it has run once.
            Engine.Frame();
        }

        public void Wait(float seconds)
        {
            // Converts seconds to whole 60 Hz frames, rounded. For example, 0.5 gives 30 frames,
            // while 0.008 rounds to 0 and negative values run none.
            for (int i = (int)Math.Round(seconds * 60); i > 0; i--) Engine.Frame();
        }

        /// <summary>Runs one command; what it shows is returned.</summary>
        public string Run(string line)
        {
            // A blank line yields no words and returns empty output. The argument commands read
            // words[1] and words[2] without a length check, so those words must be present.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return "";
            switch (words[0])
            {
                case "wait":
                    Wait(Number(words[1]));
                    return "";
                case "click":
                    return Click(words[1]);
                case "key":
                    // Enum.Parse is case-sensitive and needs the exact KeyCode member name, such
                    // as Escape; an unknown name throws.
                    Input.Press(Enum.Parse<KeyCode>(words[1]));
                    Engine.Frame();
                    return "";
                case "down":
                case "move":
                case "up":
                    // Maps down to Began, move to Moved and anything else, which here can only be
                    // up, to Ended.
                    var phase = words[0] == "down" ? TouchPhase.Began : words[0] == "move" ? TouchPhase.Moved : TouchPhase.Ended;
                    // X and Y are world coordinates; the main camera converts them to the screen
                    // point that Finger is given.
                    Input.Finger(phase, Camera.main.WorldToScreenPoint(new Vector2(Number(words[1]), Number(words[2]))));
                    Engine.Frame();
                    return "";
                case "show":
                    return Show();
                case "quit":
                    Application.Quit();
                    return "";
            }
            return "unknown command: " + line;
        }

        /// <summary>
        /// The invariant culture makes "0.5" parse the same under any machine locale.
        /// </summary>
        static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        // As a Button's On Click does: the handler of the first active script of that type.
        static string Click(string target)
        {
            // Splits at the last dot, so "HomeController.ButtonPlay" gives type HomeController and
            // method ButtonPlay. A target with no dot finds no type.
            int dot = target.LastIndexOf('.');
            // Looks up the type only in the assembly that holds HomeController.
            Type type = dot < 0 ? null : typeof(HomeController).Assembly.GetType(target.Substring(0, dot));
            // Only a method with no parameters matches.
            MethodInfo handler = type?.GetMethod(target.Substring(dot + 1), Type.EmptyTypes);
            Object[] found = type == null ? new Object[0] : Object.FindObjectsOfType(type);
            if (handler == null || found.Length == 0) return "no such button: " + target;
            // Defers the call into the next frame. An exception thrown by the handler is unwrapped
            // and printed to the error stream, so the session goes on and the command still
            // returns an empty string.
            Engine.Frame(() =>
            {
                try { handler.Invoke(found[0], null); }
                catch (TargetInvocationException e) { Console.Error.WriteLine("Exception: " + e.InnerException); }
            });
            return "";
        }

        public static string Show()
        {
            var text = new StringBuilder("scene " + SceneManager.GetActiveScene().name + "\n");
            foreach (RectTransform ui in Object.FindObjectsOfType<RectTransform>())
            {
                var label = ui.GetComponent<UnityEngine.UI.Text>();
                var image = ui.GetComponent<UnityEngine.UI.Image>();
                text.Append("  " + ui.name + " " + ui.anchoredPosition);
                if (label != null) text.Append(" \"" + label.text + "\"");
                if (image != null) text.Append(" [" + image.sprite?.name + "]");
                // The fill is shown only when it is below 1, to two decimals, as for a partly
                // filled progress bar.
                if (image != null && image.fillAmount < 1) text.Append(" fill " + image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
                text.Append('\n');
            }
            foreach (TextMesh mesh in Object.FindObjectsOfType<TextMesh>())
                text.Append("  text \"" + mesh.text + "\" at " + mesh.transform.position + "\n");
            foreach (InputHandle swipe in Object.FindObjectsOfType<InputHandle>())
                text.Append("  swipe " + swipe.vt1 + " -> " + swipe.vt2 + ", angle " + swipe.AngleInDeg(swipe.vt1, swipe.vt2).ToString("0", CultureInfo.InvariantCulture) + "\n");
            text.Append(Picture());
            text.Append("heard: " + string.Join(", ", AudioSource.heard) + "\n");
            // Clearing after each report makes every show list only the sounds played since the
            // previous one.
            AudioSource.heard.Clear();
            // Music is the first looping source that is playing; a muted source is reported as
            // muted, not off.
            var music = Object.FindObjectsOfType<AudioSource>().FirstOrDefault(s => s.loop && s.isPlaying);
            text.Append("music: " + (music == null ? "off" : music.mute ? "muted" : "playing") + "\n");
            return text.ToString();
        }

        /// <summary>
        /// Half a world unit a character, each sprite as its name's first letter, in lower case
        /// where it is see-through; each line starts with the world y of its middle.
        /// </summary>
        static string Picture()
        {
            Camera camera = Camera.main;
            float halfHeight = camera.orthographicSize, halfWidth = halfHeight * Screen.width / Screen.height;
            // The grid uses two cells per world unit. With orthographic size 8 on a 1080x1920
            // screen, halfWidth is 4.5, which gives 18 columns and 32 rows.
            int columns = (int)Math.Round(halfWidth * 4), rows = (int)Math.Round(halfHeight * 4);
            var cells = new char[rows, columns];
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < columns; c++) cells[r, c] = '.';
            // Sorting by sortingOrder makes sprites with higher orders draw later and overwrite
            // lower ones in shared cells.
            var sprites = Object.FindObjectsOfType<SpriteRenderer>().Where(s => s.enabled && s.sprite != null).OrderBy(s => s.sortingOrder);
            foreach (SpriteRenderer sprite in sprites)
            {
                // Any alpha below 1 gives a lower-case letter, as with the 0.5 alpha of a faded
                // piece.
                char letter = sprite.color.a < 1 ? char.ToLower(sprite.sprite.name[0]) : char.ToUpper(sprite.sprite.name[0]);
                Vector3 centre = sprite.transform.position, size = sprite.transform.lossyScale;
                for (int r = 0; r < rows; r++)
                    for (int c = 0; c < columns; c++)
                    {
                        // Samples each cell at its centre. With the camera at x 0, column 0
                        // samples x = -4.5 + 0.25 = -4.25.
                        float x = camera.transform.position.x - halfWidth + (c + 0.5f) * 0.5f;
                        float y = camera.transform.position.y + halfHeight - (r + 0.5f) * 0.5f;
                        // A sprite's extent comes only from its lossy scale, so a sprite counts as
                        // one world unit at scale 1.
                        if (Inside(x, centre.x, size.x) && Inside(y, centre.y, size.y)) cells[r, c] = letter;
                    }
            }
            var picture = new StringBuilder();
            for (int r = 0; r < rows; r++)
            {
                float y = camera.transform.position.y + halfHeight - (r + 0.5f) * 0.5f;
                // With the camera at y 0 and halfHeight 8, the first row is labelled +7.75 and the
                // last -7.75.
                picture.Append(y.ToString("+0.00;-0.00", CultureInfo.InvariantCulture) + " ");
                for (int c = 0; c < columns; c++) picture.Append(cells[r, c]);
                picture.Append('\n');
            }
            return picture.ToString();
        }

        static bool Inside(float point, float centre, float size)
        {
            float half = Math.Abs(size) / 2;
            // The interval is half-open and shifted down by 0.001, so a cell centre lying exactly
            // on a shared edge is claimed by one neighbour only. For a sprite at centre 0 with
            // size 1, 0.25 is inside and 0.5 is not.
            return point >= centre - half - 0.001f && point < centre + half - 0.001f;
        }
    }
}
