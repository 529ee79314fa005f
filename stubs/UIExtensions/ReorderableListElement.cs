// Replacement for the UI extensions package's ReorderableListElement: an entry of a reorderable list; only the
// member the scripts call is here.
namespace UnityEngine.UI.Extensions
{
    public class ReorderableListElement : MonoBehaviour
    {
        public bool draggingPet;
    }
}
