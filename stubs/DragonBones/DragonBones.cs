// A plain stand-in for the DragonBones skeleton runtime (namespace DragonBones), written for this
// project from the calls the game makes. Nothing is drawn: an armature component plays named
// animations by time (every animation is AnimationLength seconds long at time scale 1), raises
// COMPLETE when a play with a finite count ends, and its slots record the texture put on them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DragonBones
{
    public delegate void ListenerDelegate<T>(string type, T eventObject);

    public class EventObject
    {
        public const string COMPLETE = "complete";
        public string type;
    }

    public class AnimationState
    {
        public string name;
        /// <summary>Played share of the current loop, 0 to 1.</summary>
        public float progress;
        /// <summary>Plays left; 0 loops for ever.</summary>
        internal int m_PlayTimes;
        internal bool m_Stopped;
    }

    public class Animation
    {
        /// <summary>The stand-in gives every animation the same length, in seconds.</summary>
        public const float AnimationLength = 1f;
        public float timeScale = 1;
        public AnimationState lastAnimationState { get; private set; }
        internal event Action<string> Completed;

        /// <summary>playTimes 0 or -1 loops for ever, n plays n times.</summary>
        public AnimationState Play(string animationName = null, int playTimes = -1) => GotoAndPlayByProgress(animationName, 0, playTimes);

        public AnimationState GotoAndPlayByProgress(string animationName, float progress = 0, int playTimes = -1)
        {
            lastAnimationState = new AnimationState { name = animationName ?? lastAnimationState?.name, progress = Mathf.Clamp01(progress), m_PlayTimes = Math.Max(0, playTimes) };
            return lastAnimationState;
        }

        public void Stop() { if (lastAnimationState != null) lastAnimationState.m_Stopped = true; }

        internal void Advance(float dt)
        {
            var s = lastAnimationState;
            if (s == null || s.m_Stopped) return;
            s.progress += dt * timeScale / AnimationLength;
            while (s.progress >= 1 && !s.m_Stopped && s == lastAnimationState)
            {
                if (s.m_PlayTimes == 1) { s.progress = 1; s.m_Stopped = true; Completed?.Invoke(s.name); return; }
                if (s.m_PlayTimes > 1) s.m_PlayTimes--;
                s.progress -= 1;
            }
        }
    }

    public class Slot
    {
        public string name;
        /// <summary>The texture the factory last put on this slot.</summary>
        public Texture2D texture;
    }

    public class Armature
    {
        readonly Dictionary<string, Slot> m_Slots = new Dictionary<string, Slot>();
        /// <summary>Every slot asked for exists in the stand-in.</summary>
        public Slot GetSlot(string name) => m_Slots.TryGetValue(name, out var s) ? s : m_Slots[name] = new Slot { name = name };
    }

    public class UnityArmatureComponent : MonoBehaviour
    {
        public string sortingLayerName = "Default";
        Animation m_Animation;
        Armature m_Armature;
        readonly List<(string type, ListenerDelegate<EventObject> listener)> m_Listeners = new List<(string, ListenerDelegate<EventObject>)>();

        public Animation animation
        {
            get
            {
                if (m_Animation == null)
                {
                    m_Animation = new Animation();
                    m_Animation.Completed += name => Dispatch(EventObject.COMPLETE);
                }
                return m_Animation;
            }
        }

        public Armature armature => m_Armature ?? (m_Armature = new Armature());

        public void AddEventListener(string type, ListenerDelegate<EventObject> listener) => m_Listeners.Add((type, listener));
        public void RemoveEventListener(string type, ListenerDelegate<EventObject> listener) => m_Listeners.Remove((type, listener));

        void Dispatch(string type)
        {
            var e = new EventObject { type = type };
            foreach (var (t, l) in m_Listeners.ToArray())
                if (t == type && m_Listeners.Contains((t, l))) l(type, e);
        }

        void Update() => animation.Advance(Time.deltaTime);
    }

    public class UnityFactory
    {
        public static readonly UnityFactory factory = new UnityFactory();

        /// <summary>Puts the texture on the slot, as the named display of the named armature.</summary>
        public void ReplaceSlotDisplay(string dragonBonesName, string armatureName, string slotName, string displayName, Slot slot, Texture2D texture, Material material = null, bool isUGUI = false, int displayIndex = -1)
        {
            if (slot != null) slot.texture = texture;
        }
    }
}
