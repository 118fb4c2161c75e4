/*
 * Abstract base of every syntax tree node, each a ScriptableObject that Resolve turns into a
 * double. Subclasses report their direct children, and descendants walks these depth first. The
 * sub-asset hooks do nothing here.
 */
namespace SoltaVex.Frameworks.Rawhide.SyntaxTree
{
    using System.Collections.Generic;
    using System.Linq;
	using UnityEngine;
    using SoltaVex.Core;
	
	public abstract class Expression : ScriptableObject, ISubAssetManager
	{
        public virtual IEnumerable<Expression> children
        {
            get
            {
                return Enumerable.Empty<Expression>();
            }
        }

        /// <summary>
        /// Lazy pre-order walk that yields each child before that child's subtree. For (a+b)*c it
        /// yields the sum, a, b, then c.
        /// </summary>
        public IEnumerable<Expression> descendants
        {
            get
            {
                foreach(var child in children)
                {
                    yield return child;

                    foreach(var descendantOfChild in child.descendants)
                    {
                        yield return descendantOfChild;
                    }
                }
            }
        }

        public virtual void AddManagedSubAssets()
        {
        }

        public virtual void RemoveManagedSubAssets()
        {
        }

		public abstract double Resolve(RawhideEquation equation);
    }
}
