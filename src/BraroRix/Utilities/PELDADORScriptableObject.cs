/*
 * Abstract ScriptableObject base whose subclasses fill their own fields from the data object
 * passed to ParseData.
 */
using UnityEngine;

namespace BraroRix.Utilities
{
    public abstract class PELDADORScriptableObject : ScriptableObject
    {
        #region Abstract methodes

        public abstract void ParseData(object data);

        #endregion
    }
}
