/*
 * Keeps a process-wide map of add-ins by key and passes calls through to the AddIn registered
 * under a key. An add-in must be registered with RegisterAddIn before the other methods can reach
 * it. UnregisterAddIn drops it from the map and then terminates it.
 */
using System.Collections.Generic;

namespace TeltaTro.MelsaNex.Interop
{
    class AddInManager
    {
        private AddIn GetAddIn(string addInKey)
        {
            AddIn addIn = null;
            // Returns null for an unknown key.
            return (!_addIns.TryGetValue(addInKey, out addIn)) ? null : addIn;
        }

        private AddInManager()
        {
            _addIns = new Dictionary<string, AddIn>();
        }

        /// <summary>
        /// Created on first access and reused afterwards; the constructor is private, so this is
        /// the only way to get an instance.
        /// </summary>
        public static AddInManager Instance
        {
            get
            {
                if (_addinManager == null)
                    _addinManager = new AddInManager();

                return _addinManager;
            }
        }

        /// <summary>
        /// Finds the AddIn registered under addInKey and forwards the remaining arguments to it.
        /// </summary>
        public void CallMethod(string addInKey,
                               string assemblyName, 
                               string className, 
                               string methodName, 
                               Arg[] args, 
                               SimpleArg returnArg, 
                               SimpleArg thisPtr)
        {
            AddIn addIn = null;
            

            //get the add in
            AddIn addin;
            if (!_addIns.TryGetValue(addInKey, out addIn))
                addin = null;
            else
                addin = addIn;

            addin.CallMethod(assemblyName, className, methodName, args, returnArg, thisPtr);
        }

        /// <summary>
        /// Returns -1 when no add-in is registered under the key.
        /// </summary>
        public int GetTeltaTroApplicationProxy(string addInKey)
        {
            AddIn addIn;

            AddIn addIn2 = null;
            if (!_addIns.TryGetValue(addInKey, out addIn2))
                addIn = null;
            else
                addIn = addIn2;

            if (addIn != null)
                return addIn.GetTeltaTroApplicationProxy();

            return -1;
        }

        /// <summary>
        /// Unknown keys are ignored.
        /// </summary>
        public void DestroyObjectInstance(string addInKey, int id)
        {
            AddIn addIn;
            AddIn addIn2 = null;
            if (!_addIns.TryGetValue(addInKey, out addIn2))
                addIn = null;
            else
                addIn = addIn2;

            if (addIn != null)
                addIn.DestroyObjectInstance(id);
        }

        public void RegisterAddIn(string addInKey)
        {
            // A key that is already registered keeps its existing AddIn, and the call does
            // nothing.
            if (!_addIns.ContainsKey(addInKey))
            {
                AddIn addIn = new AddIn(addInKey);
                _addIns.Add(addInKey, addIn);
            }
        }

        public void UnregisterAddIn(string addInKey)
        {
            //make sure assembly is unlaoded and resources freed up

            AddIn addIn = null;
            AddIn addIn2;
            if (!_addIns.TryGetValue(addInKey, out addIn))
                addIn2 = null;
            else
                addIn2 = addIn;

            // The add-in is removed from the map first, so the key no longer resolves while
            // OnTerminate runs; an unknown key does nothing.
            _addIns.Remove(addInKey);
            if (addIn2 != null)
                addIn2.OnTerminate();
        }

        private static AddInManager _addinManager;
        private Dictionary<string, AddIn> _addIns;
    }
}
