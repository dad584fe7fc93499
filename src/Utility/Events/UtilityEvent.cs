/*
 * Keyed callback registry in which each target maps to one callback. A caller-supplied executor
 * decides how a callback runs, so C can be any delegate shape. Invoke runs the callbacks in
 * registration order; InvokeForTarget runs one, if registered.
 */
using System.Collections.Generic;

namespace Utility.Events {
    public class UtilityEvent<T, C> {
        public delegate void CallbackExecutor(C targetCallback);

        protected List<T> targetsList;
        protected Dictionary<T, C> targetCallbacksMap;
        protected CallbackExecutor execute;

        public UtilityEvent(CallbackExecutor invoker) {
            targetsList = new List<T>();
            targetCallbacksMap = new Dictionary<T, C>();
            execute = invoker;
        }

        public void AddListener(T target, C callback) {
            targetsList.Add(target);
            // Dictionary.Add throws for a target that is already registered, so each target holds
            // one callback.
            targetCallbacksMap.Add(target, callback);
        }

        public void RemoveListener(T target) {
            targetsList.Remove(target);
            targetCallbacksMap.Remove(target);
        }

        public void InvokeForTarget(T target) {
            if (targetCallbacksMap.ContainsKey(target)) {
                execute(targetCallbacksMap[target]);
            }
        }

        public void Invoke() {
            // Adding or removing listeners inside a callback changes the list during the foreach,
            // which then throws.
            foreach (T target in targetsList) {
                execute(targetCallbacksMap[target]);
            }
        }
    }
}
