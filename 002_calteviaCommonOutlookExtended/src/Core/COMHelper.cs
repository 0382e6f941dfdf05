using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace caltevia.Common.Core
{
    /// <summary>
    /// Collects COM objects for the span of a using block and releases them, last added first,
    /// when disposed.
    /// </summary>
    public class COMHelper : IDisposable
    {
        private readonly List<object> _objects = new List<object>();

        /// <summary>
        /// Null is accepted, so a call whose result may be null can be added without a check.
        /// </summary>
        public void Add(object comObject)
        {
            _objects.Add(comObject);
        }

        public void Dispose()
        {
            for (int i = _objects.Count - 1; i >= 0; i--)
            {
                ReleaseComObject(_objects[i]);
            }
            _objects.Clear();
        }

        /// <summary>
        /// Null and managed objects are skipped: Marshal.ReleaseComObject throws for anything that
        /// is not a COM object.
        /// </summary>
        public static void ReleaseComObject(object comObject)
        {
            if (comObject != null && Marshal.IsComObject(comObject))
            {
                Marshal.ReleaseComObject(comObject);
            }
        }
    }
}
