/*
 * Gives tree nodes a child array typed by the concrete node class, through the generic parameter T
 * that names the deriving class itself. TreeNode<T> is the plain case that carries one value per
 * node. Convert walks the whole tree depth first and builds a matching tree of another node type.
 */
namespace QuaveZa.Algorithm
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using QuaveZa.Collections;

    [Serializable]
    public class TreeNodeBase<T> : ValueClass<T>, ITreeNodeInit<T> where T : TreeNodeBase<T>
    {
        /// <summary>
        /// Starts as the shared empty array, so a new node has no children and Nodes is not null;
        /// the setter and SetNodes refuse null.
        /// </summary>
        private T[] nodes = EmptyArray<T>.Instance;

        protected TreeNodeBase()
        {
            // Checks that T is this instance's class or a base of it, which the cast (T)this in
            // Convert relies on.
            Debug.Assert(typeof(T).IsAssignableFrom(GetType()));
        }

        public T[] Nodes
        {
            get
            {
                return nodes;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                nodes = value;
            }
        }

        void ITreeNodeInit<T>.SetNodes(IEnumerable<T> nodes)
        {
            if (nodes == null)
            {
                throw new ArgumentNullException("nodes");
            }

            this.nodes = nodes.ToArray();
        }

        public U Convert<U>(Converter<T, U> converter) where U : TreeNodeBase<U>
        {
            if (converter == null)
            {
                throw new ArgumentNullException();
            }

            // The converter makes the new node for this node only; its child array is then
            // replaced, so any children the converter set are discarded.
            U result = converter((T)this);

            result.nodes = new U[nodes.Length];
            for (int index = 0; index < nodes.Length; index++)
            {
                result.nodes[index] = nodes[index].Convert(converter);
            }

            return result;
        }
    }

    public class TreeNode<T> : TreeNodeBase<TreeNode<T>>
    {
        private T value;

        public TreeNode()
        {
        }

        public TreeNode(T value)
        {
            this.value = value;
        }

        public T Value
        {
            get
            {
                return value;
            }

            set
            {
                this.value = value;
            }
        }
    }
}
