// Stand-in for UnityEngine.Animator (Unity engine): keeps parameters set by the code.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_parameters = new Dictionary<string, object>();

        public void SetBool(string name, bool value) { m_parameters[name] = value; }
        public bool GetBool(string name) { object v; return m_parameters.TryGetValue(name, out v) && (bool)v; }
        public void SetTrigger(string name) { m_parameters[name] = true; }
        public void SetLayerWeight(int layerIndex, float weight) { m_parameters["layer" + layerIndex] = weight; }
        public void SetFloat(string name, float value) { m_parameters[name] = value; }
    }
}
