// Stand-in for Unity's Post Processing v2 package (UnityEngine.Rendering.PostProcessing): a profile that holds
// effect settings, and the depth of field's focus distance.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessEffectSettings : Object
    {
    }

    public class FloatParameter
    {
        public float value;
        public bool overrideState;

        public void Override(float x)
        {
            overrideState = true;
            value = x;
        }
    }

    public class DepthOfField : PostProcessEffectSettings
    {
        public FloatParameter focusDistance = new FloatParameter();
    }

    public class PostProcessProfile : Object
    {
        public readonly List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        /// <summary>
        /// Adding a second effect of one type keeps both here, unlike Post Processing v2, which
        /// throws.
        /// </summary>
        public T AddSettings<T>() where T : PostProcessEffectSettings, new()
        {
            T effect = new T();
            settings.Add(effect);
            return effect;
        }

        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            outSetting = settings.OfType<T>().FirstOrDefault();
            return outSetting != null;
        }
    }
}
