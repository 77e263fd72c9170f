using System;
using System.Collections.Generic;

/// <summary>
/// Binary min-heap keyed by TKey, ordered by TPriority: the open list of the A* and Dijkstra path
/// calculators. Each key is held at most once; an index map makes Find and Update O(1) / O(log n).
/// </summary>
[Serializable]
public class MinHeap<TKey, TPriority> where TPriority : IComparable<TPriority>
{
    [Serializable]
    public class Node
    {
        public TKey Key;
        public TPriority Priority;
        internal int index;

        public Node(TKey key, TPriority priority)
        {
            Key = key;
            Priority = priority;
        }
    }

    List<Node> nodes;
    Dictionary<TKey, Node> nodesByKey;

    public MinHeap(int capacity)
    {
        nodes = new List<Node>(capacity);
        nodesByKey = new Dictionary<TKey, Node>();
    }

    public int Count
    {
        get { return nodes.Count; }
    }

    public void Clear()
    {
        nodes.Clear();
        nodesByKey.Clear();
    }

    public void Insert(TKey key, TPriority priority)
    {
        Node node = new Node(key, priority);
        node.index = nodes.Count;
        nodes.Add(node);
        nodesByKey[key] = node;
        SiftUp(node.index);
    }

    /// <summary>
    /// The node of the key while it is in the heap, else null.
    /// </summary>
    public Node Find(TKey key)
    {
        Node node;
        return nodesByKey.TryGetValue(key, out node) ? node : null;
    }

    /// <summary>
    /// Sets a new priority for a key in the heap, higher or lower.
    /// </summary>
    public void Update(TKey key, TPriority priority)
    {
        Node node = nodesByKey[key];
        node.Priority = priority;
        SiftUp(node.index);
        SiftDown(node.index);
    }

    public Node ExtractMin()
    {
        Node min = nodes[0];
        int last = nodes.Count - 1;
        Swap(0, last);
        nodes.RemoveAt(last);
        nodesByKey.Remove(min.Key);
        if (nodes.Count > 0)
        {
            SiftDown(0);
        }
        return min;
    }

    void SiftUp(int index)
    {
        while (index > 0)
        {
            int parent = (index - 1) / 2;
            if (nodes[index].Priority.CompareTo(nodes[parent].Priority) >= 0)
            {
                break;
            }
            Swap(index, parent);
            index = parent;
        }
    }

    void SiftDown(int index)
    {
        int count = nodes.Count;
        while (true)
        {
            int left = index * 2 + 1;
            int right = left + 1;
            int smallest = index;
            if (left < count && nodes[left].Priority.CompareTo(nodes[smallest].Priority) < 0)
            {
                smallest = left;
            }
            if (right < count && nodes[right].Priority.CompareTo(nodes[smallest].Priority) < 0)
            {
                smallest = right;
            }
            if (smallest == index)
            {
                break;
            }
            Swap(index, smallest);
            index = smallest;
        }
    }

    void Swap(int a, int b)
    {
        Node nodeA = nodes[a];
        nodes[a] = nodes[b];
        nodes[b] = nodeA;
        nodes[a].index = a;
        nodes[b].index = b;
    }
}
