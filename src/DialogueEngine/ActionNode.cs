/*
 * One node of the dialogue graph: it holds an action, its own index and the indices of the nodes
 * it can lead to. Perform is passed straight to the action.
 */
using Action = DialogueEngine.Action;
namespace DialogueEngine
{
    public class ActionNode {
        public Action action = new Action();

        public int nodeIndex;

        protected ActionNode parent;

        /// <summary>
        /// These are node indices looked up through Graph.GetNode, not list positions.
        /// DialogueKeeper.SetNext picks one of them by choice number.
        /// </summary>
        public int[] edges;

        public int[] GetEdges() {
            return edges;
        }

        public void SetEdges(int[] edges) {
            this.edges = edges;
        }

        /// <summary>
        /// A null array and an empty array both mean the dialogue ends after this node.
        /// </summary>
        public bool IsLeaf() {
            return edges == null || edges.Length == 0;
        }

        public bool IsStart() {
            return parent == null;
        }

        public void Perform(System.Action<int> onFinish) {
            action.Perform(onFinish);
        }
    }
}
