using UnityEngine;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;

namespace SoltaVex.RalleTo.Features.PlotPoints
{
    /// <summary>
    /// A plot point object reference makes bets of a non-monobehavior class which refers to a game object. This may
    /// be the object to highlight, the object for a tutorial trigger, or any other reference which is common accross
    /// prefab instances and when resolved gets us back to a specific correct instance in the world.  Currently this
    /// is done via the name of the object.
    /// </summary>
    public abstract class PlotPointObjectReference : ScriptableObject
    {
        /// <summary>
        /// Clone the plot point object reference.
        /// </summary>
        /// <returns></returns>
        public abstract PlotPointObjectReference Clone();

        /// <summary>
        /// Resolve the plot point object reference into a game object.
        /// </summary>
        public abstract GameObject Resolve(IPlotPointDelegate del);
    }

    /// <summary>
    /// A character reference resolved to the player when the plot point manager is asked to look up this
    /// reference.  This is the most common way to get the character for plot points.
    /// </summary>
    public class PlotPointCharacterReference : PlotPointObjectReference
    {
        #region Members
        [SerializeField]
        [ContextCharacter]
        string _character;
        #endregion
        
        #region Init
        
        /// <summary>
        /// Create the plot point object reference. This resolves to a binding in the template
        /// which refers to a character. Essentially a way of matching with the name of the object in
        /// the hierarchy.
        /// </summary>
        public static PlotPointCharacterReference Create(string character)
        {
            // ScriptableObject instances have to come from CreateInstance rather than a
            // constructor, so the character is assigned after creation.
            PlotPointCharacterReference r = ScriptableObject.CreateInstance<PlotPointCharacterReference>();
            r._character = character;
            return r;
        }
        #endregion
        
        /// <summary>
        /// The logical name of the character reference, this corresponds to an ID of a character.
        /// </summary>
        public string character { get { return _character; } }
        #region Public Methods - IPlotPointObjectReference
        /// <summary>
        /// Resolve the plot point object reference.
        /// </summary>
        public override GameObject Resolve(IPlotPointDelegate del)
        {
            // Nothing is cached, so each call asks the delegate again and the result follows
            // whatever it currently binds to this character ID.
            return del.LookupCharacterRoot(_character);
        }

        public override string ToString()
        {
            return _character;
        }

        public override PlotPointObjectReference Clone()
        {
            // The copy is a separate asset instance that still compares equal to this one, because
            // equality only looks at the character ID.
            return PlotPointCharacterReference.Create(_character);
        }

        /// <summary>
        /// Equality is by character ID, not instance identity. A null or any other reference type,
        /// including a root reference, is unequal.
        /// </summary>
        public override bool Equals(object o)
        {
            PlotPointCharacterReference cr = o as PlotPointCharacterReference;
            if (cr != null)
            {
                // String == compares ordinally, so IDs must match exactly, including case. Two
                // null IDs compare equal.
                return cr._character == this._character;
            }
            return false;
        }
        #endregion
    }
    
    /// <summary>
    /// This is a mapping of a reference name which resolves to the template scene root object in the plot point manager. 
    /// </summary>
    public class PlotPointRootReference : PlotPointObjectReference
    {
        #region Init
        
        /// <summary>
        /// Plot point root reference.  This refers to the root of the scene object binding which was found in the hierarchy.
        /// </summary>
        /// <returns></returns>
        public static PlotPointRootReference Create()
        {
            // This carries no data, so every instance resolves to the same template root.
            PlotPointRootReference r = ScriptableObject.CreateInstance<PlotPointRootReference>();
            return r;
        }
        #endregion

        #region Public Methods - IPlotPointObjectReference
        public override GameObject Resolve(IPlotPointDelegate del)
        {
            return del.LookupTemplateRoot();
        }
        
        public override PlotPointObjectReference Clone()
        {
            return Create();
        }
        #endregion
        
        public override bool Equals(object o)
        {
            // All root references are interchangeable, so any two compare equal.
            return (o as PlotPointRootReference) != null;
        }

        public override string ToString()
        {
            return string.Format("Template");
        }

    }
}
