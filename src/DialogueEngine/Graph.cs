/*
 * Stores the dialogue nodes and resolves a node index to its node through a dictionary built by
 * Init. The start node is found the same way.
 */
using System.Collections.Generic;
namespace DialogueEngine
{
    public class Graph {
        public int startNode;
        public List<ActionNode> nodes = new List<ActionNode>();

        Dictionary<int, ActionNode> indexToAction;

        public ActionNode GetStartAction() {
            return GetNode(startNode);
        }

        public void Init()
        {
            indexToAction = new Dictionary<int, ActionNode>();
            // If two nodes share a nodeIndex, the later node in the list overwrites the earlier
            // one.
            nodes.ForEach((a) => indexToAction[a.nodeIndex] = a);
        }

        public ActionNode GetNode(int i)
        {
            if(indexToAction == null) {
                return null;
            }
            // An unknown index throws KeyNotFoundException; a null result happens only when Init
            // has not run.
            return indexToAction[i];
        }
    }
}
