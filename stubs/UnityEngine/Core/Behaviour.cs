// Stand-in for UnityEngine.Behaviour (Unity engine, absent here): a component that can be enabled and disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                if (this is MonoBehaviour behaviour && m_GameObject != null && m_GameObject.IsLive)
                {
                    if (value)
                    {
                        PlayerLoop.Activate(behaviour);
                    }
                    else
                    {
                        PlayerLoop.Deactivate(behaviour);
                    }
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; }
        }
    }
}
