// Stand-in for Unity's UnityEngine.Animator and RuntimeAnimatorController (AnimationModule): keeps parameters; sends the clip event mapped to a trigger the frame after it is set.
using System.Collections.Generic;

namespace UnityEngine
{
    // The controller's clips are not played; what the scripts see of them is the animation event a
    // trigger leads to. The host fills the map, e.g. AddEvent("Attack", "HitFeedback").
    public class RuntimeAnimatorController : Object
    {
        private readonly Dictionary<string, string> events = new Dictionary<string, string>();

        public void AddEvent(string trigger, string message)
        {
            events[trigger] = message;
        }

        internal bool TryGetEvent(string trigger, out string message)
        {
            return events.TryGetValue(trigger, out message);
        }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;

        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        // Set triggers and the frame (Physics.FrameCount) they were set in.
        private readonly Dictionary<string, int> triggers = new Dictionary<string, int>();

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
        public void SetFloat(string name, float value) => floats[name] = value;

        public void SetTrigger(string name)
        {
            if (!triggers.ContainsKey(name))
            {
                triggers[name] = Physics.FrameCount;
            }
        }

        public void ResetTrigger(string name)
        {
            triggers.Remove(name);
        }

        // A trigger the controller maps to an event is used up and its message sent to this object
        // on the first frame after the one it was set in.
        internal override void EngineFrame()
        {
            if (triggers.Count == 0 || runtimeAnimatorController == null)
            {
                return;
            }
            var due = new List<string>();
            foreach (var pair in triggers)
            {
                if (pair.Value < Physics.FrameCount && runtimeAnimatorController.TryGetEvent(pair.Key, out _))
                {
                    due.Add(pair.Key);
                }
            }
            foreach (string trigger in due)
            {
                triggers.Remove(trigger);
                runtimeAnimatorController.TryGetEvent(trigger, out string message);
                gameObject.SendMessage(message, null, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
