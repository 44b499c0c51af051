using System.Collections;

namespace ARSS.Components
{
    /// <summary>
    /// AR tracking component. This default tracks nothing; a plug-in subclasses it directly.
    /// </summary>
    public class ARCom
    {
        public event Coordinator.ARUpdateHandler ARUpdateEvent;

        public virtual void Init(int width, int height, string boardPath, string actionsPath,
            Coordinator coordinator, CamVideoInfo info)
        {
        }

        public virtual void Destroy(Coordinator coordinator)
        {
        }

        /// <summary>
        /// markers holds ARMarker instances.
        /// </summary>
        protected void RaiseARUpdate(ArrayList markers)
        {
            Coordinator.ARUpdateHandler handler = ARUpdateEvent;
            if (handler != null) handler(markers);
        }
    }
}
