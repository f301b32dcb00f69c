// Stand-in for Unity's UnityEngine.Animator and RuntimeAnimatorController (AnimationModule): keeps parameters; a trigger plays its clip, whose event comes at its time, scaled by speed; the clips' sprites are written to their renderers every frame.
using System.Collections.Generic;

namespace UnityEngine
{
    // What the scripts see of the controller's clips is the clip a trigger starts: its length and the
    // animation event at a time in it, and the sprite its clips show on a child renderer, named by its
    // path under the animator. The host fills the maps, e.g. AddEvent("Attack", "HitFeedback", 0.5f, 0.25f)
    // and AddSprite("Body", body_0).
    public class RuntimeAnimatorController : Object
    {
        internal struct Clip
        {
            public string message;
            public float length;
            public float eventTime;
        }

        private readonly Dictionary<string, Clip> clips = new Dictionary<string, Clip>();
        internal readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        public void AddEvent(string trigger, string message, float length, float eventTime)
        {
            clips[trigger] = new Clip { message = message, length = length, eventTime = eventTime };
        }

        public void AddSprite(string path, Sprite sprite)
        {
            sprites[path] = sprite;
        }

        internal bool TryGetClip(string trigger, out Clip clip)
        {
            return clips.TryGetValue(trigger, out clip);
        }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;

        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly List<string> triggers = new List<string>();
        // The clip playing, if any, and how far into it (clip seconds) the animator is.
        private RuntimeAnimatorController.Clip? playing;
        private float clipTime;
        private bool eventSent;

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
        public void SetFloat(string name, float value) => floats[name] = value;

        public void SetTrigger(string name)
        {
            if (!triggers.Contains(name))
            {
                triggers.Add(name);
            }
        }

        public void ResetTrigger(string name)
        {
            triggers.Remove(name);
        }

        // Disabled, the animator's state machine starts over: no clip, no set trigger.
        protected internal override void OnEngineDisable()
        {
            playing = null;
            triggers.Clear();
        }

        // Writes the clips' sprites to their renderers, then plays the clip on, at speed; its event is sent
        // to this object once its time is passed. When no clip plays, the first set trigger the controller
        // has a clip for is used up and its clip starts.
        internal override void EngineFrame()
        {
            foreach (var frame in runtimeAnimatorController?.sprites ?? new Dictionary<string, Sprite>())
            {
                var renderer = transform.Find(frame.Key)?.GetComponent<SpriteRenderer>();
                if (renderer != null)
                {
                    renderer.sprite = frame.Value;
                }
            }
            if (playing is RuntimeAnimatorController.Clip clip)
            {
                clipTime += Time.deltaTime * speed;
                if (!eventSent && clipTime >= clip.eventTime)
                {
                    eventSent = true;
                    gameObject.SendMessage(clip.message, null, SendMessageOptions.DontRequireReceiver);
                }
                if (clipTime >= clip.length)
                {
                    playing = null;
                }
            }
            if (playing == null && runtimeAnimatorController != null)
            {
                string trigger = triggers.Find(t => runtimeAnimatorController.TryGetClip(t, out _));
                if (trigger != null)
                {
                    triggers.Remove(trigger);
                    runtimeAnimatorController.TryGetClip(trigger, out RuntimeAnimatorController.Clip next);
                    playing = next;
                    clipTime = 0f;
                    eventSent = false;
                }
            }
        }
    }
}
