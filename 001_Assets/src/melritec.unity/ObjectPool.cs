using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity
{
    public class ObjectPool<T>
    {
        public class Node
        {
            public delegate void NodeFreeHandler(Node sender);
            public event NodeFreeHandler OnNodeFree;

            public T Obj { get; private set; }
            public bool isBusy { get; private set; }

            public Node(T obj, bool busy)
            {
                Obj = obj;
                isBusy = busy;
            }

            public void SetBusy()
            {
                isBusy = true;
            }

            public void SetFree()
            {
                isBusy = false;
                if (OnNodeFree != null)
                    OnNodeFree(this);
            }
        }

        private readonly List<Node> m_Nodes = new List<Node>();

        public GameObject Parent;

        public List<Node> BusyNodes
        {
            get { return m_Nodes.FindAll(n => n.isBusy); }
        }

        public void AddNode(Node node)
        {
            m_Nodes.Add(node);
        }

        public Node GetFreeNode()
        {
            return m_Nodes.Find(n => !n.isBusy);
        }

        public void FreeForAll()
        {
            foreach (Node node in m_Nodes)
            {
                if (node.isBusy)
                    node.SetFree();
            }
        }
    }
}
