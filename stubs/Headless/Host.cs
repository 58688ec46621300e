// The host's part that Unity's player plays: steps frames (Start, fixed steps with physics,
// Update, tweens (DOTween's own Update), coroutines, end of frame, destruction, scene loads), sends
// focus changes and pointer events, and clears the scene between runs. Not part of the engine's API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Headless
{
    public static class Host
    {
        internal static readonly List<Behaviour> pendingStarts = new List<Behaviour>();
        internal static List<UnityEngine.Coroutine> coroutines = new List<UnityEngine.Coroutine>();
        static readonly List<(UnityEngine.Object target, float at)> destroyQueue = new List<(UnityEngine.Object, float)>();
        internal static bool loadPending;

        /// <summary>Builds the scene again when SceneManager.LoadScene loads it.</summary>
        public static Action SceneBuilder;

        /// <summary>Runs one frame of the given real length.</summary>
        public static void Step(float seconds = 0.02f)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = seconds;
            Time.unscaledTime += seconds;
            float frameDelta = seconds * Time.timeScale;
            float frameEnd = Time.time + frameDelta;
            InControl.InputManager.UpdateFrame();

            RunStarts();
            // Fixed steps run as many times as the frame's length needs, with no cap, whereas
            // Unity limits the simulated time of one frame to Time.maximumDeltaTime.
            while (Time.fixedTime + Time.fixedDeltaTime <= frameEnd + 1e-6f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.time = Time.fixedTime;
                Time.deltaTime = Time.fixedDeltaTime;
                ForEachBehaviour("FixedUpdate");
                if (Physics2D.autoSimulation) Physics2D.Simulate(Time.fixedDeltaTime);
            }
            Time.time = frameEnd;
            Time.deltaTime = frameDelta;

            // Only Update is sent after the fixed steps. Unlike Unity's player, no LateUpdate
            // message follows it in this frame.
            ForEachBehaviour("Update");
            DG.Tweening.DOTween.UpdateFrame();
            ResumeCoroutines(false);
            ResumeCoroutines(true);
            DestroyDue();
            if (loadPending)
            {
                loadPending = false;
                // Every root object is destroyed on a scene load here, whereas Unity keeps objects
                // marked with DontDestroyOnLoad.
                DestroyScene();
                SceneBuilder?.Invoke();
            }
        }

        /// <summary>Steps frames until the given real time has passed.</summary>
        public static void Run(float seconds, float frame = 0.02f)
        {
            for (float t = 0f; t < seconds - 1e-4f; t += frame) Step(frame);
        }

        /// <summary>The window gaining or losing focus.</summary>
        public static void Focus(bool focus) => Broadcast("OnApplicationFocus", focus);

        /// <summary>The pointer entering an object, and when click is set, pressing and clicking it.</summary>
        public static void Pointer(GameObject target, bool click)
        {
            var data = new PointerEventData(EventSystem.current);
            foreach (var h in target.GetComponents<IPointerEnterHandler>()) h.OnPointerEnter(data);
            if (!click) return;
            // Unlike Unity's event system, no pointer-up event is sent between the press and the
            // click, and handlers on disabled components are not skipped.
            foreach (var h in target.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
            foreach (var h in target.GetComponents<IPointerClickHandler>()) h.OnPointerClick(data);
        }

        /// <summary>Drops the player prefs held in memory, so they are read again as a new run would.</summary>
        public static void ReloadPrefs() => PlayerPrefs.Reload();

        /// <summary>Destroys every object and resets time, physics, input, tweens and the server.</summary>
        public static void Clear()
        {
            DestroyScene();
            loadPending = false;
            Time.time = Time.unscaledTime = Time.fixedTime = Time.deltaTime = Time.unscaledDeltaTime = 0f;
            Time.timeScale = 1f;
            Time.frameCount = 0;
            Physics2D.Reset();
            InControl.InputManager.Reset();
            DG.Tweening.DOTween.Reset();
            PlayFab.PlayFabClientAPI.Reset();
            EventSystem.current = null;
        }

        static void DestroyScene()
        {
            foreach (var go in GameObject.all.Where(go => go.transform.parent == null).ToList()) DestroyNow(go);
            GameObject.all.Clear();
            pendingStarts.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
        }

        static void Broadcast(string message, params object[] args)
        {
            foreach (var b in Live()) Messages.Send(b, message, args);
        }

        static List<Behaviour> Live() => GameObject.all.Where(go => go.activeInHierarchy)
            .SelectMany(go => go.components.OfType<MonoBehaviour>()).Cast<Behaviour>().Where(b => b.isActiveAndEnabled).ToList();

        static void RunStarts()
        {
            foreach (var b in pendingStarts.ToList())
                if (b && !b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Messages.Send(b, "Start");
                }
            pendingStarts.RemoveAll(b => !b || b.started);
        }

        static void ForEachBehaviour(string message)
        {
            foreach (var b in Live())
            {
                if (!b.isActiveAndEnabled) continue;
                if (!b.started)
                {
                    b.started = true;
                    Messages.Send(b, "Start");
                    if (!b.isActiveAndEnabled) continue;
                }
                Messages.Send(b, message);
            }
        }

        internal static void Resume(UnityEngine.Coroutine co)
        {
            while (co.stack.Count > 0 && !co.done)
            {
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (!more) { co.stack.Pop(); continue; }
                co.waitingFor = top.Current;
                if (top.Current is WaitForSeconds wait) co.resumeAt = Time.time + wait.seconds;
                else if (top.Current is IEnumerator nested) { co.stack.Push(nested); continue; }
                return;
            }
            co.done = true;
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done || (co.waitingFor is WaitForEndOfFrame) != endOfFrame) continue;
                if (co.waitingFor is WaitForSeconds && Time.time < co.resumeAt) continue;
                if (!co.owner) { co.done = true; continue; }
                co.waitingFor = null;
                Resume(co);
            }
            coroutines.RemoveAll(co => co.done);
        }

        internal static void ScheduleDestroy(UnityEngine.Object target, float at)
        {
            destroyQueue.Add((target, at));
            if (at <= Time.time && target is GameObject go) go.pendingDestroy = true;
        }

        static void DestroyDue()
        {
            var due = destroyQueue.Where(d => d.at <= Time.time).ToList();
            destroyQueue.RemoveAll(d => d.at <= Time.time);
            foreach (var (target, _) in due) DestroyNow(target);
        }

        static void DestroyNow(UnityEngine.Object target)
        {
            if (!target) return;
            if (target is GameObject go)
            {
                if (go.activeInHierarchy) go.Deactivate();
                foreach (var obj in go.Hierarchy().ToList())
                {
                    foreach (var c in obj.components.ToList())
                    {
                        if (c is MonoBehaviour mb && mb.awoken) Messages.Send(mb, "OnDestroy");
                        c.destroyed = true;
                    }
                    obj.destroyed = true;
                    GameObject.all.Remove(obj);
                }
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (target is Component c)
            {
                if (c is Behaviour b && b.enabledSent && c.gameObject.activeInHierarchy) b.SendDisable();
                if (c is MonoBehaviour mb && mb.awoken) Messages.Send(mb, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else target.destroyed = true;
        }
    }
}
