using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    // Runs a game's scene a frame at a time and turns the commands into input, as the engine's host does.
    public class Player
    {
        public static readonly string[] Games = { "Freecell", "Klondike", "Six" };
        const float kFrame = 1f / 60;

        public Player(string game, string dataDir)
        {
            Application.persistentDataPath = Path.GetFullPath(Path.Combine(dataDir, game));
            Directory.CreateDirectory(Application.persistentDataPath);
            GameObject[] roots = game == "Freecell" ? FreecellScene.Build() : game == "Klondike" ? KlondikeScene.Build() : SixScene.Build();
            Engine.LoadScene(game, roots);
            frames(1);
        }

        public bool Quit { get { return Engine.QuitRequested; } }

        public string Run(string line)
        {
            var output = new StringWriter();
            var stdout = Console.Out;
            Console.SetOut(output);
            try
            {
                run(line.Trim(), output);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                output.WriteLine("error: " + e.Message);
            }
            finally
            {
                Console.SetOut(stdout);
            }
            return output.ToString();
        }

        void run(string line, TextWriter output)
        {
            string[] w = line.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return;
            string rest = w.Length > 1 ? w[1].Trim() : "";
            switch (w[0])
            {
                case "wait": frames((int)Math.Round(num(rest) * 60)); break;
                case "tap": tap(rest); break;
                case "drag": drag(rest); break;
                case "click": click(need(rest)); break;
                case "set": set(rest); break;
                case "key":
                    if (rest != "escape") throw new ArgumentException("only 'key escape'");
                    Input.hostKeysDown.Add(KeyCode.Escape);
                    frames(1);
                    break;
                case "pause": Engine.Broadcast("OnApplicationPause", true); frames(1); break;
                case "move": move(rest); break;
                case "collide": collide(rest); break;
                case "show": show(output); break;
                default: throw new ArgumentException("unknown command " + w[0]);
            }
        }

        static float num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        void frames(int n)
        {
            for (int i = 0; i < n && !Quit; ++i)
            {
                Engine.Step(kFrame);
                Input.hostMouseDown = Input.hostMouseUp = false;
                Input.hostKeysDown.Clear();
            }
        }

        // An active object of that name, else the first whose Text (on it or a child) reads that.
        public GameObject Find(string name)
        {
            GameObject byText = null;
            foreach (var go in active())
            {
                if (go.name == name) return go;
                var text = go.GetComponent<Text>();
                if (byText == null && text != null && text.text != null && text.text.Trim() == name)
                {
                    byText = go;
                }
            }
            return byText;
        }

        GameObject need(string name)
        {
            var go = Find(name);
            if (go == null) throw new ArgumentException("no active object " + name);
            return go;
        }

        IEnumerable<GameObject> active()
        {
            var stack = new Stack<Transform>();
            var roots = new List<GameObject>(Engine.Roots);
            for (int i = roots.Count - 1; i >= 0; --i) stack.Push(roots[i].transform);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                if (!t.gameObject.activeSelf) continue;
                yield return t.gameObject;
                for (int i = t.childCount - 1; i >= 0; --i) stack.Push(t.GetChild(i));
            }
        }

        static int depth(Transform t)
        {
            int d = 0;
            for (var p = t.parent; p != null; p = p.parent) ++d;
            return d;
        }

        static Vector2 toScreen(Vector3 world)
        {
            if (Camera.main != null) return Camera.main.WorldToScreenPoint(world);
            return new Vector2(world.x + Screen.width / 2f, world.y + Screen.height / 2f);
        }

        // The middle of the object's top edge, 2 px inside, on the screen.
        static Vector2 point(GameObject go)
        {
            var rt = go.transform as RectTransform;
            if (rt == null) return toScreen(go.transform.position);
            Rect r = rt.rect;
            return toScreen(rt.TransformPoint(new Vector3(r.x + r.width / 2, r.yMax, 0))) - new Vector2(0, 2);
        }

        static bool coords(string[] w, int at, out Vector2 p)
        {
            float x = 0, y = 0;
            bool ok = w.Length >= at + 2 && float.TryParse(w[at], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                && float.TryParse(w[at + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
            p = new Vector2(x, y);
            return ok;
        }

        void press(Vector2 at, bool down, bool up)
        {
            Input.mousePosition = new Vector3(at.x, at.y, 0);
            Input.hostMouseDown = down;
            Input.hostMouseHeld = !up;
            Input.hostMouseUp = up;
            frames(1);
        }

        void tap(string rest)
        {
            string[] w = rest.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            Vector2 at;
            if (w.Length != 2 || !coords(w, 0, out at)) at = point(need(rest));
            press(at, true, false);
            press(at, false, true);
        }

        void drag(string rest)
        {
            string[] w = rest.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            Vector2 from, to;
            if (w.Length != 4 || !coords(w, 0, out from) || !coords(w, 2, out to))
            {
                GameObject a = null, b = null;
                for (int k = 1; k < w.Length && (a == null || b == null); ++k)
                {
                    a = Find(string.Join(" ", w, 0, k));
                    b = Find(string.Join(" ", w, k, w.Length - k));
                }
                if (a == null || b == null) throw new ArgumentException("drag NAME TO or drag X1 Y1 X2 Y2");
                from = point(a);
                to = point(b);
            }
            press(from, true, false);
            for (int k = 1; k <= 5; ++k) press(Vector2.Lerp(from, to, k / 5f), false, false);
            press(to, false, true);
        }

        static T up<T>(GameObject go) where T : Component
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                var c = t.GetComponent<T>();
                if (c != null) return c;
            }
            return null;
        }

        void click(GameObject go)
        {
            var button = up<Button>(go);
            var toggle = up<Toggle>(go);
            if (button != null && (toggle == null || toggle.transform.IsChildOf(button.transform)))
            {
                if (button.IsInteractable()) button.onClick.Invoke();
            }
            else if (toggle != null)
            {
                if (toggle.IsInteractable()) toggle.isOn = !toggle.isOn;
            }
            else throw new ArgumentException(go.name + " is no button or toggle");
            frames(1);
        }

        void set(string rest)
        {
            int cut = rest.LastIndexOf(' ');
            if (cut < 0) throw new ArgumentException("set NAME VALUE");
            var go = need(rest.Substring(0, cut).Trim());
            string value = rest.Substring(cut + 1);
            var slider = up<Slider>(go);
            var dropdown = up<Dropdown>(go);
            var input = up<InputField>(go);
            if (slider != null) slider.value = num(value);
            else if (dropdown != null) dropdown.value = int.Parse(value, CultureInfo.InvariantCulture);
            else if (input != null) input.text = value;
            else throw new ArgumentException(go.name + " is no slider, dropdown or input field");
            frames(1);
        }

        void move(string rest)
        {
            string[] w = rest.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length != 3 && w.Length != 5) throw new ArgumentException("move NAME DX DY [VX VY]");
            var t = need(w[0]).transform;
            t.position = t.position + new Vector3(num(w[1]), num(w[2]), 0);
            var body = t.GetComponent<Rigidbody2D>();
            if (w.Length == 5 && body != null) body.velocity = new Vector2(num(w[3]), num(w[4]));
            frames(1);
        }

        void collide(string rest)
        {
            string[] w = rest.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length != 2) throw new ArgumentException("collide NAME OTHER");
            GameObject self = need(w[0]), other = need(w[1]);
            Vector2 at = Vector2.Lerp(self.transform.position, other.transform.position, 0.5f);
            var contact = new ContactPoint2D(at, ((Vector2)(self.transform.position - other.transform.position)).normalized);
            self.SendMessage("OnCollisionEnter2D", new Collision2D(other.GetComponent<Collider2D>(), new[] { contact }));
            frames(1);
        }

        void show(TextWriter output)
        {
            var text = new StringBuilder();
            foreach (var go in active())
            {
                Vector2 at = toScreen(go.transform.position);
                text.Append(' ', depth(go.transform) * 2).Append(go.name)
                    .AppendFormat(CultureInfo.InvariantCulture, " ({0:0},{1:0})", at.x, at.y);
                var label = go.GetComponent<Text>();
                if (label != null) text.Append(" \"").Append((label.text ?? "").Replace("\n", "\\n")).Append('"');
                text.Append('\n');
            }
            output.Write(text.ToString());
        }
    }
}
