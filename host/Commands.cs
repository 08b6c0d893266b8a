/*
 * Drives the engine from text. Frame advances one frame by either a fixed step or the wall-clock
 * time since the previous frame, and Run and RunUntil loop over it. Execute splits a line into a
 * verb, a target path and the remainder, resolves the path with Find to an active control, and
 * acts on it as a user would, returning a one-line report. Find walks root objects by
 * slash-separated names. Screen prints one line per active object under the same paths, so what it
 * shows can be fed straight back into commands.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Runs frames and carries out the typed commands that stand in for touch and screen.
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// Game seconds per frame (0: the real time since the last frame, as Unity's clock runs), and real
        /// milliseconds slept after each frame.
        /// </summary>
        public static float Step = 0f;
        /// <summary>
        /// This only throttles the loop. With a fixed Step, the game time per frame does not depend
        /// on it.
        /// </summary>
        public static int SleepMs = 33;
        /// <summary>
        /// The clock starts when the class is first used and lastFrame starts at 0, so with Step 0
        /// the first delta is the time elapsed since then.
        /// </summary>
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static double lastFrame;

        /// <summary>Runs one frame and returns its game seconds.</summary>
        public static float Frame()
        {
            double now = clock.Elapsed.TotalSeconds;
            // For example, Step 0.02 gives 0.02 every frame, while Step 0 with 40 ms passed since
            // the last frame gives 0.04.
            float delta = Step > 0 ? Step : (float)(now - lastFrame);
            // This is recorded even when Step is fixed, so setting Step back to 0 does not produce
            // one large delta.
            lastFrame = now;
            EngineLoop.RunFrame(delta);
            // Sleeping after the frame means the next real-time delta includes the pause.
            if (SleepMs > 0)
                Thread.Sleep(SleepMs);
            return delta;
        }

        public static void Run(float _seconds)
        {
            float t = 0;
            // The loop can overshoot by up to one frame. With Step 0.1, Run(0.25) runs three
            // frames, or 0.3 game seconds. A value of zero or less runs no frames.
            while (t < _seconds)
                t += Frame();
        }

        /// <summary>
        /// Runs frames until the condition holds; false when _seconds of game time, and as many real seconds up to
        /// five (for replies from the network), pass first.
        /// </summary>
        public static bool RunUntil(Func<bool> _condition, float _seconds = 10f)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Both limits have to pass before it gives up. For example, _seconds 10 with Step 0.5
            // needs 20 frames and also at least 5 real seconds, while _seconds 2 needs 2 real
            // seconds as well. The condition is checked before each frame and once more after the
            // loop ends.
            for (float t = 0; t < _seconds || watch.Elapsed.TotalSeconds < Math.Min(_seconds, 5f); t += Frame())
            {
                if (_condition())
                    return true;
            }
            return _condition();
        }

        /// <summary>
        /// Carries out one typed command and returns what it prints.
        /// </summary>
        public static string Execute(string _line)
        {
            // Splitting into at most three parts keeps everything after the path, spaces included,
            // in rest. For example, "type Canvas/X/inputName my name" gives arg Canvas/X/inputName
            // and rest "my name". A blank line returns an empty reply.
            string[] parts = _line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return string.Empty;
            string arg = parts.Length > 1 ? parts[1] : string.Empty;
            string rest = parts.Length > 2 ? parts[2] : string.Empty;
            switch (parts[0])
            {
                case "click":
                {
                    Button btn = Find<Button>(arg);
                    // A button that is not interactable is reported the same way as a missing one.
                    if (btn == null || !btn.interactable)
                        return "no active button " + arg;
                    btn.onClick.Invoke();
                    return "clicked " + arg;
                }
                case "type":
                {
                    InputField input = Find<InputField>(arg);
                    if (input == null)
                        return "no active input " + arg;
                    input.text = rest;
                    // onEndEdit is invoked explicitly after the text is set, because no real
                    // editing session ends here.
                    input.onEndEdit.Invoke(rest);
                    return "typed " + arg;
                }
                case "toggle":
                {
                    Toggle tg = Find<Toggle>(arg);
                    if (tg == null)
                        return "no active toggle " + arg;
                    // Any word other than "on", including an empty rest, sets the toggle off.
                    tg.isOn = rest == "on";
                    return "toggled " + arg + " " + rest;
                }
                case "slide":
                {
                    Slider sl = Find<Slider>(arg);
                    if (sl == null)
                        return "no active slider " + arg;
                    // The value is parsed with the invariant culture, so '.' is the decimal point,
                    // and text that is not a number throws. The slider clamps the value to its
                    // range and the reply shows the clamped value: on a 0..1 slider, "slide X 1.5"
                    // replies "slid X to 1".
                    sl.value = float.Parse(rest, CultureInfo.InvariantCulture);
                    return "slid " + arg + " to " + sl.value.ToString(CultureInfo.InvariantCulture);
                }
                case "choose":
                {
                    Dropdown dd = Find<Dropdown>(arg);
                    if (dd == null)
                        return "no active dropdown " + arg;
                    // This parse uses the current culture and throws on text that is not a number.
                    // The reply echoes the text as given.
                    dd.value = int.Parse(rest);
                    return "chose " + arg + " " + rest;
                }
                case "wait":
                    // The duration comes from arg, the second word. For example, "wait 2" runs
                    // frames for two game seconds.
                    Run(float.Parse(arg, CultureInfo.InvariantCulture));
                    return "waited " + arg;
                case "pause":
                    EngineLoop.Pause(true);
                    return "paused";
                case "resume":
                    EngineLoop.Pause(false);
                    return "resumed";
                case "screen":
                    return Screen();
                case "quit":
                    Application.Quit();
                    return "bye";
            }
            return "unknown command " + parts[0];
        }

        /// <summary>
        /// The active object at PATH (names joined by '/', from a root object; "name#N" picks among namesakes).
        /// </summary>
        public static GameObject Find(string _path)
        {
            string[] names = _path.Split('/');
            foreach (GameObject root in EngineLoop.RootObjects)
            {
                // The first name must match an active root. If one root of that name yields
                // nothing, a later namesake is tried.
                if (!root.activeInHierarchy || root.name != names[0])
                    continue;
                GameObject found = Find(root.transform, names, 1);
                if (found != null)
                    return found;
            }
            return null;
        }

        private static GameObject Find(Transform _parent, string[] _names, int _index)
        {
            // Once every name has matched, the object reached is the result, so a path of just a
            // root name returns that root.
            if (_index == _names.Length)
                return _parent.gameObject;
            // "name#N" is the N-th (from 0) active child of that name, for rows made from one prefab.
            string name = _names[_index];
            // Without a '#', nth stays -1. When the suffix is not a number, TryParse sets nth to 0
            // and the whole name, '#' included, is matched against children. A leading '#' (hash
            // 0) is never read as an index.
            int hash = name.LastIndexOf('#'), nth = -1;
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth))
                name = name.Substring(0, hash);
            for (int i = 0; i < _parent.childCount; i++)
            {
                Transform child = _parent.GetChild(i);
                // The decrement only runs for active children with the right name, because ||
                // stops at the first true test. For example, row#2 starts with nth 2, skips two
                // active namesakes (2→1→0) and takes the third, leaving nth at -1.
                if (child.name != name || !child.gameObject.activeInHierarchy || nth-- > 0)
                    continue;
                GameObject found = Find(child, _names, _index + 1);
                // nth is exactly -1 only on the chosen indexed child, so an indexed step returns
                // its result even when that result is null. A plain name leaves nth below -1, so
                // the search goes on to the next namesake when the rest of the path is not found
                // beneath the current one.
                if (found != null || nth == -1)
                    return found;
            }
            return null;
        }

        public static T Find<T>(string _path) where T : Component
        {
            GameObject go = Find(_path);
            // Returns null when the path is not found or the object lacks a T.
            return go == null ? null : go.GetComponent<T>();
        }

        /// <summary>
        /// Every active object's path with its text, sprite and control state.
        /// </summary>
        public static string Screen()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject root in EngineLoop.RootObjects)
                if (root.activeInHierarchy)
                    Describe(root.transform, root.name, sb);
            // The final newline is trimmed. With no active roots the result is empty, and Main
            // prints nothing for an empty reply.
            return sb.ToString().TrimEnd('\n');
        }

        private static void Describe(Transform _trsf, string _path, StringBuilder _sb)
        {
            // Each line starts with the full slash path that Find accepts, but namesakes print
            // identical paths without any #N.
            StringBuilder line = new StringBuilder(_path);
            Text txt = _trsf.GetComponent<Text>();
            if (txt != null && txt.enabled && !string.IsNullOrEmpty(txt.text))
                line.Append(" \"").Append(txt.text.Replace("\n", "\\n")).Append('"');
            Image img = _trsf.GetComponent<Image>();
            if (img != null && img.enabled && img.sprite != null)
                line.Append(" sprite=").Append(img.sprite.name);
            Button btn = _trsf.GetComponent<Button>();
            if (btn != null)
                line.Append(btn.interactable ? " [button]" : " [button off]");
            InputField input = _trsf.GetComponent<InputField>();
            if (input != null)
                line.Append(" [input \"").Append(input.text).Append("\"]");
            Toggle tg = _trsf.GetComponent<Toggle>();
            if (tg != null)
                line.Append(tg.isOn ? " [toggle on]" : " [toggle off]");
            Dropdown dd = _trsf.GetComponent<Dropdown>();
            if (dd != null)
            {
                // Shows the selected index, followed by every option's text in order.
                line.Append(" [dropdown ").Append(dd.value);
                foreach (Dropdown.OptionData option in dd.options)
                    line.Append(" | ").Append(option.text);
                line.Append(']');
            }
            Slider sl = _trsf.GetComponent<Slider>();
            if (sl != null)
                line.Append(" [slider ").Append(sl.value.ToString(CultureInfo.InvariantCulture)).Append(']');
            _sb.Append(line).Append('\n');
            // Inactive children are left out together with their whole subtree.
            for (int i = 0; i < _trsf.childCount; i++)
            {
                Transform child = _trsf.GetChild(i);
                if (child.gameObject.activeInHierarchy)
                    Describe(child, _path + "/" + child.name, _sb);
            }
        }
    }
}
