// Stand-in for Unity's player executable: the screen, the mouse and the keyboard as console commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HostConsole
{
    public const int MaxFramesPerCommand = 900;

    public HostConsole(int seed = 1)
    {
        Engine.ClearScene();
        UnityEngine.Random.InitState(seed);
        MainScene.Load();
        this.RunUntilIdle();
    }

    /// <summary>
    /// Runs one command and returns what it printed: for "screen" and "map" the view, otherwise what changed on the screen.
    /// </summary>
    public string Execute(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return string.Empty;
        }
        List<string> before = this.ScreenLines();
        string output = string.Empty;
        try
        {
            switch (words[0])
            {
                case "screen":
                    return string.Join("\n", before) + "\n";
                case "map":
                    return this.Map();
                case "click":
                    output = this.Click(words[1]);
                    break;
                case "type":
                    output = this.Type(words[1], line.Trim().Substring(line.Trim().IndexOf(words[1]) + words[1].Length).Trim());
                    break;
                case "tap":
                    this.Tap(new Vector2(Number(words[1]), Number(words[2])));
                    break;
                case "wheel":
                    Engine.SetScroll(new Vector2(0, Number(words[1])));
                    Engine.RunFrame();
                    break;
                case "key":
                    KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1]);
                    Engine.SetKey(key, true);
                    this.RunFrames(words.Length > 2 ? int.Parse(words[2]) : 1);
                    Engine.SetKey(key, false);
                    break;
                case "drag":
                    this.Drag(new Vector2(Number(words[1]), Number(words[2])), new Vector2(Number(words[3]), Number(words[4])));
                    break;
                default:
                    return "未知命令: " + words[0] + "\n";
            }
        }
        catch (Exception e)
        {
            output += e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace + "\n";
        }
        this.RunUntilIdle();
        if (words[0] == "wheel" || words[0] == "key" || words[0] == "drag")
        {
            Camera camera = PreviewCamera.Instance.gameObject.activeInHierarchy ? PreviewCamera.CameraInstance : MainCamera.CameraInstance;
            output += "相机: " + camera.transform.position.x.ToString("0.00", CultureInfo.InvariantCulture) + " " + camera.transform.position.y.ToString("0.00", CultureInfo.InvariantCulture) + " 大小 " + camera.orthographicSize.ToString("0.00", CultureInfo.InvariantCulture) + "\n";
        }
        return output + Diff(before, this.ScreenLines());
    }

    /// <summary>
    /// Runs frames until nothing is due, and one more, as the screen keeps being drawn.
    /// </summary>
    public void RunUntilIdle()
    {
        Engine.RunFrame();
        for (int i = 0; i < MaxFramesPerCommand && Engine.HasPendingWork; i++)
        {
            Engine.RunFrame();
        }
        Engine.RunFrame();
    }

    private void RunFrames(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            Engine.RunFrame();
        }
    }

    private static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The lines gone ("- ") and the new ones ("+ "), counting repeated lines.
    /// </summary>
    private static string Diff(List<string> before, List<string> after)
    {
        StringBuilder result = new StringBuilder();
        Dictionary<string, int> count = new Dictionary<string, int>();
        foreach (string line in after)
        {
            count[line] = count.TryGetValue(line, out int n) ? n + 1 : 1;
        }
        foreach (string line in before)
        {
            if (count.TryGetValue(line, out int n) && n > 0)
            {
                count[line] = n - 1;
            }
            else
            {
                result.Append("- ").Append(line).Append('\n');
            }
        }
        foreach (string line in after)
        {
            if (count[line] > 0)
            {
                count[line]--;
                result.Append("+ ").Append(line).Append('\n');
            }
        }
        return result.ToString();
    }

    #region Screen

    private static IEnumerable<GameObject> Walk(Transform root)
    {
        if (!root.gameObject.activeInHierarchy)
        {
            yield break;
        }
        yield return root.gameObject;
        foreach (Transform child in root)
        {
            foreach (GameObject go in Walk(child))
            {
                yield return go;
            }
        }
    }

    private static IEnumerable<GameObject> ActiveUI()
    {
        foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            foreach (GameObject go in Walk(root.transform))
            {
                if (go.GetComponent<RectTransform>() != null)
                {
                    yield return go;
                }
            }
        }
    }

    private static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    private static string Hex(Color c)
    {
        return "#" + ((int)(c.r * 255)).ToString("X2") + ((int)(c.g * 255)).ToString("X2") + ((int)(c.b * 255)).ToString("X2");
    }

    private static string Caption(GameObject control, string child)
    {
        Transform caption = control.transform.Find(child);
        return caption != null && caption.GetComponent<Text>() != null ? caption.GetComponent<Text>().text : string.Empty;
    }

    /// <summary>
    /// One line for each active text, button, toggle, input field, slider and picture.
    /// </summary>
    public List<string> ScreenLines()
    {
        List<string> lines = new List<string>();
        foreach (GameObject go in ActiveUI())
        {
            string path = PathOf(go.transform);
            Transform parent = go.transform.parent;
            bool isCaption = parent != null && (parent.GetComponent<Selectable>() != null) && (go.name == "Text" || go.name == "Label");
            if (go.GetComponent<Button>() != null)
            {
                Button button = go.GetComponent<Button>();
                Image image = go.GetComponent<Image>();
                string caption = Caption(go, "Text");
                if (caption.Length == 0 && image != null && image.sprite != null)
                {
                    caption = "<" + image.sprite.name + " " + Hex(image.color) + ">";
                }
                lines.Add("[" + path + "] " + caption + (button.interactable ? string.Empty : " (不可用)"));
            }
            else if (go.GetComponent<Toggle>() != null)
            {
                lines.Add((go.GetComponent<Toggle>().isOn ? "[x] " : "[ ] ") + path + " " + Caption(go, "Label"));
            }
            else if (go.GetComponent<InputField>() != null)
            {
                lines.Add(path + " = \"" + go.GetComponent<InputField>().text + "\"");
            }
            else if (go.GetComponent<Slider>() != null)
            {
                Slider slider = go.GetComponent<Slider>();
                lines.Add(path + " = " + slider.value.ToString(CultureInfo.InvariantCulture) + " (" + slider.minValue.ToString(CultureInfo.InvariantCulture) + ".." + slider.maxValue.ToString(CultureInfo.InvariantCulture) + ")");
            }
            else if (go.GetComponent<Text>() != null && !isCaption && !string.IsNullOrEmpty(go.GetComponent<Text>().text))
            {
                lines.Add(path + ": " + go.GetComponent<Text>().text.Replace("\n", " / "));
            }
            else if (go.GetComponent<Image>() != null && go.GetComponent<Image>().sprite != null && go.GetComponent<Image>().enabled)
            {
                lines.Add(path + ": <" + go.GetComponent<Image>().sprite.name + " " + Hex(go.GetComponent<Image>().color) + ">");
            }
        }
        return lines;
    }

    #endregion

    #region Mouse

    private static List<T> Matching<T>(string pattern) where T : Component
    {
        string[] parts = pattern.Split('#');
        List<T> found = new List<T>();
        foreach (GameObject go in ActiveUI())
        {
            string path = PathOf(go.transform);
            if (go.GetComponent<T>() != null && (path == parts[0] || path.EndsWith("/" + parts[0])))
            {
                found.Add(go.GetComponent<T>());
            }
        }
        int index = parts.Length > 1 ? int.Parse(parts[1]) - 1 : 0;
        return index < found.Count ? found.GetRange(index, 1) : new List<T>();
    }

    private string Click(string pattern)
    {
        foreach (Button button in Matching<Button>(pattern))
        {
            if (!button.interactable)
            {
                return "按钮不可用: " + pattern + "\n";
            }
            button.onClick.Invoke();
            return string.Empty;
        }
        foreach (Toggle toggle in Matching<Toggle>(pattern))
        {
            toggle.isOn = !toggle.isOn;
            return string.Empty;
        }
        return "没有找到: " + pattern + "\n";
    }

    private string Type(string pattern, string value)
    {
        foreach (InputField input in Matching<InputField>(pattern))
        {
            input.text = value;
            input.onEndEdit.Invoke(value);
            return string.Empty;
        }
        foreach (Slider slider in Matching<Slider>(pattern))
        {
            slider.value = Number(value);
            return string.Empty;
        }
        return "没有找到: " + pattern + "\n";
    }

    /// <summary>
    /// Where a world point lies on the screen: through the preview's render panel while the new-game popup shows it,
    /// otherwise through the main camera.
    /// </summary>
    private static Vector3 ScreenPoint(Vector2 world)
    {
        if (PreviewCamera.Instance != null && PreviewCamera.Instance.gameObject.activeInHierarchy && PopupNewGame.Instance != null)
        {
            Camera camera = PreviewCamera.CameraInstance;
            Vector3[] corners = new Vector3[4];
            PopupNewGame.Instance.RenderPanel.GetComponent<RectTransform>().GetWorldCorners(corners);
            Vector3 min = UICamera.Instance.CameraInstance.WorldToScreenPoint(corners[0]);
            Vector3 max = UICamera.Instance.CameraInstance.WorldToScreenPoint(corners[2]);
            float vx = (world.x - camera.transform.position.x) / (2f * camera.orthographicSize * camera.aspect) + 0.5f;
            float vy = (world.y - camera.transform.position.y) / (2f * camera.orthographicSize) + 0.5f;
            return new Vector3(min.x + vx * (max.x - min.x), min.y + vy * (max.y - min.y), 0);
        }
        return MainCamera.CameraInstance.WorldToScreenPoint(new Vector3(world.x, world.y, 0));
    }

    /// <summary>
    /// A left click at a world point: on the new-game preview the popup's render panel is clicked, in the game
    /// the objects that Physics2D hits there get OnMouseUpAsButton.
    /// </summary>
    private void Tap(Vector2 world)
    {
        Engine.SetMousePosition(ScreenPoint(world));
        if (PreviewCamera.Instance != null && PreviewCamera.Instance.gameObject.activeInHierarchy)
        {
            Engine.SetMouseButton(0, true);
            Engine.RunFrame();
            Engine.SetMouseButton(0, false);
            Engine.RunFrame();
            return;
        }
        Engine.RunFrame();
        HashSet<GameObject> done = new HashSet<GameObject>();
        // Every distinct object hit by the zero-length ray at the point gets OnMouseUpAsButton
        // here, with no press or release of the mouse button. Unity sends it only to the one
        // collider under the mouse on which the button was both pressed and released.
        foreach (RaycastHit2D hit in Physics2D.RaycastAll(world, Vector2.zero))
        {
            if (done.Add(hit.transform.gameObject))
            {
                hit.transform.gameObject.SendMessage("OnMouseUpAsButton");
            }
        }
    }

    private void Drag(Vector2 from, Vector2 to)
    {
        Vector3 start = ScreenPoint(from);
        Vector3 end = ScreenPoint(to);
        Engine.SetMousePosition(start);
        Engine.SetMouseButton(0, true);
        Engine.RunFrame();
        for (int i = 1; i <= 10; i++)
        {
            Engine.SetMousePosition(start + (end - start) * (i / 10f));
            Engine.RunFrame();
        }
        Engine.SetMouseButton(0, false);
        Engine.RunFrame();
    }

    #endregion

    #region Map

    /// <summary>
    /// The world's sprites as a grid of characters, one per distinct colour, with coordinates and a legend.
    /// </summary>
    private string Map()
    {
        Dictionary<long, SpriteRenderer> cells = new Dictionary<long, SpriteRenderer>();
        Dictionary<long, char> corps = new Dictionary<long, char>();
        int minX = int.MaxValue, maxX = int.MinValue, minY = int.MaxValue, maxY = int.MinValue;
        foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            foreach (GameObject go in Walk(root.transform))
            {
                Corps shown = go.GetComponent<Corps>();
                if (shown != null && shown.ArmySymbol.gameObject.activeInHierarchy && WorldController.Instance.Nations.Contains(shown.OwnedBy))
                {
                    corps[((long)Mathf.RoundToInt(shown.transform.parent.position.x / 0.25f) << 32) + (Mathf.RoundToInt(shown.transform.parent.position.y / 0.36f) & 0xffffffffL)] = (char)('0' + WorldController.Instance.Nations.IndexOf(shown.OwnedBy) % 10);
                }
                SpriteRenderer renderer = go.GetComponent<SpriteRenderer>();
                if (renderer == null || !renderer.enabled || go.GetComponent<RectTransform>() != null || go.GetComponent<Border>() != null)
                {
                    continue;
                }
                Vector3 position = go.transform.parent != null && go.transform.parent.GetComponent<Province>() != null ? go.transform.parent.position : go.transform.position;
                int x = Mathf.RoundToInt(position.x / 0.25f);
                int y = Mathf.RoundToInt(position.y / 0.36f);
                long key = ((long)x << 32) + (y & 0xffffffffL);
                bool centred = Math.Abs(position.x - x * 0.25f) < 0.06f && Math.Abs(position.y - y * 0.36f) < 0.06f;
                if (go.GetComponent<Province>() == null && (!centred || !cells.ContainsKey(key) || cells[key].sortingOrder > renderer.sortingOrder))
                {
                    continue;
                }
                if (!cells.ContainsKey(key) || go.GetComponent<Province>() == null)
                {
                    cells[key] = renderer;
                }
                minX = Math.Min(minX, x);
                maxX = Math.Max(maxX, x);
                minY = Math.Min(minY, y);
                maxY = Math.Max(maxY, y);
            }
        }
        if (cells.Count == 0)
        {
            return "(没有地图)\n";
        }
        Dictionary<string, char> legend = new Dictionary<string, char>();
        Dictionary<char, string> names = new Dictionary<char, string>();
        StringBuilder map = new StringBuilder();
        for (int y = maxY; y >= minY; y--)
        {
            map.Append((y * 0.36f).ToString("0.00", CultureInfo.InvariantCulture).PadLeft(6)).Append(' ');
            for (int x = minX; x <= maxX; x++)
            {
                long key = ((long)x << 32) + (y & 0xffffffffL);
                if (!cells.ContainsKey(key))
                {
                    map.Append(' ');
                    continue;
                }
                SpriteRenderer renderer = cells[key];
                string colour = Hex(renderer.color);
                if (!legend.ContainsKey(colour))
                {
                    char symbol = (char)((legend.Count < 26 ? 'A' : 'a' - 26) + legend.Count);
                    legend.Add(colour, symbol);
                    names.Add(symbol, colour + " " + renderer.gameObject.name.Replace("(Clone)", string.Empty));
                }
                map.Append(corps.ContainsKey(key) ? corps[key] : legend[colour]);
            }
            map.Append('\n');
        }
        map.Append("x: ").Append((minX * 0.25f).ToString("0.00", CultureInfo.InvariantCulture)).Append(" .. ").Append((maxX * 0.25f).ToString("0.00", CultureInfo.InvariantCulture)).Append(", 0.25 a column\n");
        if (corps.Count > 0)
        {
            map.Append("0-9 = 军团, 数字 = 外交菜单里国家的编号 (Nation0, Nation1, ...)\n");
        }
        foreach (KeyValuePair<char, string> entry in names)
        {
            map.Append(entry.Key).Append(" = ").Append(entry.Value).Append('\n');
        }
        return map.ToString();
    }

    #endregion
}
