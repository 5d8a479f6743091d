// The host's player loop and its input lines (shared/design.md, "The host").
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the engine from text commands: each command that stands for player input sets the input
/// state, then runs frames so the game code sees it.
/// </summary>
public static class HostApp
{
    public static bool quit { get { return Engine.quit; } }

    public static void Boot()
    {
        // Sets both the current thread and the default for new threads, so number parsing and
        // formatting anywhere in the run ignore the machine's locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Resetting comes first so the boot scene is built into an empty engine, and the scene
        // builders are registered before any frame runs.
        Engine.Reset();
        SceneManager_Register();
        Scenes.buildBoot();
    }

    static void SceneManager_Register()
    {
        UnityEngine.SceneManagement.SceneManager.RegisterBuilder("LobbyScene", Scenes.buildLobby);
        UnityEngine.SceneManagement.SceneManager.RegisterBuilder("PlayScene", Scenes.buildPlay);
    }

    public static void Frames(int n)
    {
        // Stops early once quit is set; n of zero or less runs no frame.
        for (int i = 0; i < n && !Engine.quit; i++) {
            Engine.RunFrame();
        }
    }

    public static void Execute(string line, TextWriter output)
    {
        // Splits into at most three parts, so the last argument keeps its spaces: "type
        // Panel/field hello world" gives the path "Panel/field" and the text "hello world".
        string[] parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0) {
            return;
        }
        switch (parts[0]) {
            case "frames": Frames(int.Parse(parts[1])); break;
            // Down for one frame (with the matching OnGUI event), then up for one more frame, so
            // the game sees a press and a release.
            case "key": Input.SetKey(key(parts[1]), true); Event.current = guiEvent(key(parts[1])); Frames(1); Input.SetKey(key(parts[1]), false); Frames(1); break;
            // Unlike key, the key stays down through later frames until a release line.
            case "hold": Input.SetKey(key(parts[1]), true); Frames(1); break;
            case "release": Input.SetKey(key(parts[1]), false); Frames(1); break;
            // Axis and mouse only set state and run no frame; the next frames or key line lets the
            // game read them.
            case "axis": Input.SetAxis(parts[1], float.Parse(parts[2], CultureInfo.InvariantCulture)); break;
            case "mouse": Input.SetMouse(new Vector3(float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture), 0)); break;
            case "click": click(parts[1], output); break;
            case "type": type(parts[1], parts.Length > 2 ? parts[2] : "", output); break;
            case "drag": drag(parts[1], parts.Length > 2 ? parts[2] : "", output); break;
            case "screen": Screen_print(output); break;
            case "world": World_print(output); break;
            case "export": export(); break;
            case "quit": Application.Quit(); break;
            default: output.WriteLine("unknown input: " + line); break;
        }
    }

    // The immediate-mode GUI's key event for a key, as Unity raises it in OnGUI.
    static Event guiEvent(KeyCode k)
    {
        // Only Return, UpArrow and DownArrow get a name; any other key passes null.
        return Event.KeyboardEvent(k == KeyCode.Return ? "return" : k == KeyCode.UpArrow ? "up" : k == KeyCode.DownArrow ? "down" : null);
    }

    static KeyCode key(string name)
    {
        // Case-insensitive, so "return" and "Return" both parse; a name outside the enum throws.
        return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
    }

    // A part "name#N" is the N-th (from 0) of the children with that name, e.g. the copies that a list instantiates.
    public static GameObject find(string path)
    {
        // The search starts at the scene roots, the objects without a parent, e.g.
        // "UI/BagUI/slot#2".
        Transform t = find(Engine.AllGameObjects.Where(g => g.transform.parent == null).Select(g => g.transform).ToList(), path.Split('/'), 0);
        return t ? t.gameObject : null;
    }

    // The object at path, or null after saying that there is none.
    static GameObject find(string path, TextWriter output)
    {
        GameObject go = find(path);
        if (!go) {
            output.WriteLine("no object at " + path);
        }
        return go;
    }

    static Transform find(System.Collections.Generic.List<Transform> level, string[] parts, int i)
    {
        string[] p = parts[i].Split('#');
        // With "#N" only the N-th same-named sibling is tried; without it every same-named sibling
        // is tried in order. A later sibling is searched when an earlier one has no match below
        // it. Destroyed transforms are skipped.
        foreach (Transform t in level.Where(c => c && c.name == p[0]).Skip(p.Length > 1 ? int.Parse(p[1]) : 0).Take(p.Length > 1 ? 1 : int.MaxValue)) {
            // The last part returns the match itself; any other part recurses into that object's
            // children with the next part.
            Transform found = i == parts.Length - 1 ? t : find(Enumerable.Range(0, t.childCount).Select(t.GetChild).ToList(), parts, i + 1);
            if (found) {
                return found;
            }
        }
        return null;
    }

    static void click(string path, TextWriter output)
    {
        if (path.StartsWith("GUI/")) {
            // A button of the immediate-mode GUI, by its text.
            GUI.clicked = path.Substring(4);
            Frames(1);
            return;
        }
        GameObject go = find(path, output);
        if (!go) {
            return;
        }
        UICamera.Click(go);
        Frames(1);
    }

    static void drag(string from, string to, TextWriter output)
    {
        // The target is looked up only when the source was found, so a missing source prints a
        // single message.
        GameObject a = find(from, output), b = a ? find(to, output) : null;
        if (!b) {
            return;
        }
        UICamera.Drag(a, b);
        Frames(1);
    }

    static void type(string path, string text, TextWriter output)
    {
        if (path == "GUI") {
            // Into the immediate-mode GUI's focused text field, then Return.
            GUI.typed = text;
            Frames(1);
            Event.current = Event.KeyboardEvent("return");
            Frames(1);
            return;
        }
        GameObject go = find(path, output);
        if (!go) {
            return;
        }
        if (go.GetComponent<UIPopupList>() || go.GetComponent<UISlider>()) {
            // A popup list picks the item TEXT from its list, a slider moves to the value TEXT.
            UIPopupList list = go.GetComponent<UIPopupList>();
            // An item that is not in the list is reported and the selection stays as it was, but a
            // frame still runs.
            if (list && !list.items.Contains(text)) {
                output.WriteLine("no item " + text + " at " + path);
            } else if (list) {
                list.selection = text;
            } else {
                go.GetComponent<UISlider>().sliderValue = float.Parse(text, CultureInfo.InvariantCulture);
            }
            Frames(1);
            return;
        }
        InputField field = go.GetComponent<InputField>();
        // Return is held through the frame after the text is set, then released with another
        // frame, as with the key line.
        Input.SetKey(KeyCode.Return, true);
        if (field) {
            field.Submit(text);
        } else {
            go.GetComponent<UIInput>().text = text;
        }
        Frames(1);
        Input.SetKey(KeyCode.Return, false);
        Frames(1);
    }

    static string pathOf(Transform t)
    {
        // Builds "root/…/name", the form that find reads, but without "#N" suffixes.
        return t.parent ? pathOf(t.parent) + "/" + t.name : t.name;
    }

    static void Screen_print(TextWriter output)
    {
        // Nothing is printed for the GUI when OnGUI drew nothing.
        if (GUI.drawn.Count > 0) {
            // What OnGUI drew last: labels, windows, <buttons> and [text fields].
            output.WriteLine("[GUI] " + string.Join(" | ", GUI.drawn.Where(t => !string.IsNullOrEmpty(t)).Select(t => t.Replace("\n", " / "))));
        }
        GameObject ui = GameObject.Find("UI");
        if (!ui) {
            return;
        }
        foreach (UIBase panel in ui.GetComponentsInChildren<UIBase>(false)) {
            UIPanel uiPanel = panel.GetComponent<UIPanel>();
            // && binds before ||: a panel is skipped when it is neither a MyPanel nor directly
            // under UI, or when its UIPanel alpha is 0. Inactive panels are not listed at all.
            if (!(panel is MyPanel) && !(panel.transform.parent == ui.transform) || uiPanel && uiPanel.alpha == 0) {
                continue;
            }
            output.WriteLine("[" + panel.GetType().Name + "] " + pathOf(panel.transform));
            foreach (Component label in panel.GetComponentsInChildren<Component>(false).Where(c => c is UILabel || c is Text)) {
                string text = label is UILabel l ? l.text : ((Text)label).text;
                // Only labels whose nearest panel is this one are printed, so a nested panel's
                // labels are not listed twice.
                if (((Behaviour)label).enabled && !string.IsNullOrEmpty(text) && label.GetComponentInParent_panel() == panel) {
                    // The panel's path plus its slash is cut off, giving a path relative to the
                    // panel.
                    output.WriteLine("  " + pathOf(label.transform).Substring(pathOf(panel.transform).Length + 1) + ": " + text.Replace("\n", " | "));
                }
            }
        }
    }

    // Each entity of MyWorld: kind, name, position; creatures' hp/max hp and buffs, players' money.
    static void World_print(TextWriter output)
    {
        MyGame myGame = MyApp.instance != null ? MyApp.instance.myGame : null;
        // Prints nothing before a game with a world exists.
        if (myGame == null || !myGame.world) {
            return;
        }
        foreach (Entity ent in myGame.world.allEntList.Where(e => e)) {
            string name = ent is Player pl && pl.playerInfo != null ? pl.playerInfo.userName + " " + pl.hero : ent.name;
            string line = ent.kindID + " " + name + " (" + ent.pos.x.ToString("0.0", CultureInfo.InvariantCulture) + ", "
                + ent.pos.y.ToString("0.0", CultureInfo.InvariantCulture) + ")";
            if (ent is Creature crt) {
                // The current hp is rounded to a whole number; the max is printed as it is.
                line += " hp " + Mathf.RoundToInt(crt.hp) + "/" + crt.hpMax + " buffs [" + string.Join(", ", crt.buffSub.buffList.Select(b => b.name)) + "]";
            }
            if (ent is Player p) {
                line += " money " + p.money;
            }
            output.WriteLine(line);
        }
    }

    /// <summary>
    /// Walks up from the label's own object to the nearest MyPanel or UIBase directly under "UI",
    /// the same panels that Screen_print lists.
    /// </summary>
    static UIBase GetComponentInParent_panel(this Component label)
    {
        for (Transform t = label.transform; t; t = t.parent) {
            UIBase b = t.GetComponent<UIBase>();
            if (b is MyPanel || (b && t.parent && t.parent.name == "UI")) {
                return b;
            }
        }
        return null;
    }

    static void export()
    {
        // The Unity project's folder that the exporter writes into, under the working folder.
        Directory.CreateDirectory("Assets/Resource");
        // Exports buffs, skills, equipment, items and heroes, in that order.
        DataExporter exporter = new DataExporter();
        exporter.exportBuff();
        exporter.exportSkill();
        exporter.exportEquip();
        exporter.exportItem();
        exporter.exportHero();
    }
}
