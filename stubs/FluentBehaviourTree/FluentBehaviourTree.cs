// Stand-in for the FluentBehaviourTree library (not here): written from its callers,
// src/Animal.cs and src/AiPerson.cs, which only build Sequence nodes of Do actions with
// BehaviourTreeBuilder and Tick the root once a frame. Nodes keep no memory of a Running
// child: every Tick starts again at the first child.
using System;
using System.Collections.Generic;

namespace FluentBehaviourTree
{
    public enum BehaviourTreeStatus { Success, Failure, Running }

    /// <summary>Time passed to every node on a Tick.</summary>
    public struct TimeData
    {
        public float deltaTime;
        public TimeData(float deltaTime) { this.deltaTime = deltaTime; }
    }

    public interface IBehaviourTreeNode
    {
        BehaviourTreeStatus Tick(TimeData time);
    }

    /// <summary>A node that holds children, which the builder adds in order.</summary>
    public interface IParentBehaviourTreeNode : IBehaviourTreeNode
    {
        void AddChild(IBehaviourTreeNode child);
    }

    /// <summary>Leaf that returns what its function returns.</summary>
    public class ActionNode : IBehaviourTreeNode
    {
        private readonly string name;
        private readonly Func<TimeData, BehaviourTreeStatus> fn;

        public ActionNode(string name, Func<TimeData, BehaviourTreeStatus> fn)
        {
            if (fn == null) throw new ArgumentNullException("fn", "Action '" + name + "' has no function.");
            this.name = name;
            this.fn = fn;
        }

        public BehaviourTreeStatus Tick(TimeData time) { return fn(time); }
        public override string ToString() { return name; }
    }

    /// <summary>
    /// Ticks its children in order and returns the status of the first one that does not
    /// succeed (Failure or Running); Success if all succeed, or if it has none.
    /// </summary>
    public class SequenceNode : IParentBehaviourTreeNode
    {
        private readonly string name;
        private readonly List<IBehaviourTreeNode> children = new List<IBehaviourTreeNode>();

        public SequenceNode(string name) { this.name = name; }

        public void AddChild(IBehaviourTreeNode child) { children.Add(child); }

        public BehaviourTreeStatus Tick(TimeData time)
        {
            foreach (var child in children)
            {
                var status = child.Tick(time);
                if (status != BehaviourTreeStatus.Success) return status;
            }
            return BehaviourTreeStatus.Success;
        }

        public override string ToString() { return name; }
    }

    /// <summary>
    /// Fluent builder. Sequence opens a parent (added to the open one, if any), Do adds a leaf
    /// to the open parent, End closes the open parent, Build returns the first parent opened.
    /// </summary>
    public class BehaviourTreeBuilder
    {
        private readonly Stack<IParentBehaviourTreeNode> parents = new Stack<IParentBehaviourTreeNode>();
        private IBehaviourTreeNode root;

        public BehaviourTreeBuilder Do(string name, Func<TimeData, BehaviourTreeStatus> fn)
        {
            if (parents.Count == 0)
                throw new InvalidOperationException("Do('" + name + "') needs an open parent such as a Sequence.");
            parents.Peek().AddChild(new ActionNode(name, fn));
            return this;
        }

        public BehaviourTreeBuilder Sequence(string name)
        {
            return Open(new SequenceNode(name));
        }

        public BehaviourTreeBuilder End()
        {
            if (parents.Count == 0) throw new InvalidOperationException("End() with no open parent.");
            parents.Pop();
            return this;
        }

        public IBehaviourTreeNode Build()
        {
            if (root == null) throw new InvalidOperationException("Build() with no tree: open a parent node first.");
            return root;
        }

        private BehaviourTreeBuilder Open(IParentBehaviourTreeNode node)
        {
            if (parents.Count > 0) parents.Peek().AddChild(node);
            else if (root == null) root = node;
            else throw new InvalidOperationException("A second root node; the first was already closed by End().");
            parents.Push(node);
            return this;
        }
    }
}
