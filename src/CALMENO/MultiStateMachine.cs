/*
 * Keeps one global set of on/off flags, one flag per value of an enum, and runs callbacks when a
 * registered condition over those flags starts or stops holding. Each closed generic type has its
 * own static instance, created lazily, that holds a BitArray of flags and a list of registered
 * condition entries. An entry's state is computed once when it is added. After that, every flag
 * change made through SetState, UnSetState, SetUnsetStates or ResetStatesTo re-checks all entries
 * in registration order. Callbacks fire only when an entry's result flips. Entries are removed
 * only in bulk, by owner.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CALMENO
{
    /// <summary>
    /// Enum values are used directly as bit indices, so they must run from 0 to the value count
    /// minus one; a value outside that range makes the BitArray indexer throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    public class MultiStateMachine<EnumType> where EnumType : struct, IConvertible, IComparable, IFormattable
    {
        #region private members

        /// <summary>
        /// One registered condition, plus the result it had at its last evaluation, so that
        /// callbacks fire only on transitions.
        /// </summary>
        private class StatesAction
        {
            public EnumType[] SetStates;
            public EnumType[] UnSetStates;
            public EnumType[] AnySetStates;
            /// <summary>
            /// Written before a callback runs, so a callback that changes flags again sees this
            /// entry's new state and does not fire it twice.
            /// </summary>
            public bool CurrentlyActive;
            public Action ActivatedAction;
            public Action DeactivatedAction;
            /// <summary>
            /// Compared by reference when entries are removed.
            /// </summary>
            public object Owner;

            /// <summary>
            /// All SetStates must be set and no UnSetStates set; then, if AnySetStates is given, at
            /// least one of them must be set. A null array skips its check, but an empty
            /// AnySetStates array gives false. Example: Set {A}, UnSet {B}, Any {C, D} with A and D
            /// set gives true; setting B as well gives false.
            /// </summary>
            public bool ShouldBeActive(BitArray states)
            {
                if (SetStates != null)
                {
                    for (int n = 0; n < SetStates.Length; ++n)
                    {
                        if (!states[Convert.ToInt32(SetStates[n])])
                            return false;
                    }
                }

                if (UnSetStates != null)
                {
                    for (int n = 0; n < UnSetStates.Length; ++n)
                    {
                        if (states[Convert.ToInt32(UnSetStates[n])])
                            return false;
                    }
                }

                if (AnySetStates != null)
                {
                    for (int n = 0; n < AnySetStates.Length; ++n)
                    {
                        if (states[Convert.ToInt32(AnySetStates[n])])
                            return true;
                    }

                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Length equals the number of enum values; every flag starts cleared.
        /// </summary>
        private BitArray _statesBits;

        private List<StatesAction> _statesActions = new List<StatesAction>();

        /// <summary>
        /// Private, so instances are created only through EnsureInstance.
        /// </summary>
        private MultiStateMachine()
        {
            _instance = this;

            var values = Enum.GetValues(typeof(EnumType));

            _statesBits = new BitArray(values.Length, false);
        }


        /// <summary>
        /// Static fields of a generic class are separate for each type argument, so every enum type
        /// gets its own flags and entries.
        /// </summary>
        private static MultiStateMachine<EnumType> _instance;
        private static void EnsureInstance()
        {
            if (_instance == null)
            {
                _instance = new MultiStateMachine<EnumType>();
            }
        }

        #endregion

        #region API

        /// <summary>
        /// Computes the starting state without calling ActivatedAction, even when the condition
        /// already holds. The caller can use the returned value to run any initial setup.
        /// </summary>
        public static bool AddStatesAction(EnumType[] setStates, EnumType[] unsetStates, EnumType[] anySetStates, Action activatedAction, Action deactivatedAction, object owner)
        {
            EnsureInstance();

            var stateAction = new StatesAction()
            {
                SetStates   = setStates,
                UnSetStates = unsetStates,
                AnySetStates= anySetStates,
                ActivatedAction = activatedAction,
                DeactivatedAction = deactivatedAction,
                Owner = owner
            };

            stateAction.CurrentlyActive = stateAction.ShouldBeActive(_instance._statesBits);

            _instance._statesActions.Add(stateAction);

            return stateAction.CurrentlyActive;
        }

        public static bool IsStateSet(EnumType state)
        {
            EnsureInstance();

            // Reading a flag also creates the instance if it does not exist yet; every flag is
            // then false.
            var index = Convert.ToInt32(state);

            return _instance._statesBits[index];
        }

        public static void RemoveAllStatesActionsWithOwner(object owner)
        {
            // With no instance there can be no entries, so none is created here.
            if (_instance == null)
                return;

            // Runs backwards so that RemoveAt shifts only entries already visited. Removed entries
            // get no DeactivatedAction call.
            for (int n=(_instance._statesActions.Count-1); n>= 0; --n)
            {
                if (_instance._statesActions[n].Owner == owner)
                {
                    _instance._statesActions.RemoveAt(n);
                }
            }
        }


        public static void SetState(EnumType state)
        {
            EnsureInstance();

            var index = Convert.ToInt32(state);

            // An unchanged flag causes no re-evaluation, so setting the same state twice fires
            // nothing.
            if (_instance._statesBits[index] == true) // if allready set, return
            {
                return;
            }

            // set state
            _instance._statesBits[index] = true;

            UpdateAllStateActions();
        }


        /// <summary>
        /// Count is read again on each pass, so an entry added by a callback is visited in the same
        /// sweep. A callback that changes flags starts a nested sweep over the same list.
        /// </summary>
        static void UpdateAllStateActions()
        {
            for (int n=0; n<_instance._statesActions.Count; ++n)
            {
                var statesAction = _instance._statesActions[n];
                var shouldBeActive = statesAction.ShouldBeActive(_instance._statesBits);

                // Only a change from the stored result fires a callback; entries whose result is
                // unchanged are left alone.
                if (statesAction.CurrentlyActive == true && shouldBeActive == false)
                {
                    statesAction.CurrentlyActive = false;

                    if (statesAction.DeactivatedAction != null)
                        statesAction.DeactivatedAction();
                }
                else if (statesAction.CurrentlyActive == false && shouldBeActive == true)
                {
                    statesAction.CurrentlyActive = true;

                    if (statesAction.ActivatedAction != null)
                        statesAction.ActivatedAction();
                }
            }

        }
        
        public static void UnSetState(EnumType state)
        {
            EnsureInstance();

            var index = Convert.ToInt32(state);

            // Mirrors SetState: clearing a flag that is already clear fires nothing.
            if (_instance._statesBits[index] == false) // if not set, return
            {
                return;
            }

            // unset the state
            _instance._statesBits[index] = false;

            UpdateAllStateActions();
        }

        // unsets the first states unsetStates and sets setStates afterwards
        public static void SetUnsetStates(EnumType[] setStates, EnumType[] unsetStates)
        {
            // Unsets run before sets, so a state named in both arrays ends up set. All changes are
            // applied before a single sweep, so in-between combinations never fire callbacks.
            EnsureInstance();

            bool updateAllStates = false;

            if (unsetStates != null)
            {
                for (int n=0; n < unsetStates.Length; ++n)
                {
                    var index = Convert.ToInt32(unsetStates[n]);

                    // Only real changes mark the need for a sweep. If nothing changed, the sweep
                    // is skipped.
                    if (_instance._statesBits[index] == true)
                    {
                        updateAllStates = true;
                        _instance._statesBits[index] = false;
                    }
                }
            }

            if (setStates != null)
            {
                for (int n=0; n<setStates.Length; ++n)
                {
                    var index = Convert.ToInt32(setStates[n]);

                    if (_instance._statesBits[index] == false)
                    {
                        updateAllStates = true;
                        _instance._statesBits[index] = true;
                    }
                }
            }

            if (updateAllStates)
                UpdateAllStateActions();

        }
        
        /// <summary>
        /// setStates must not be null. Duplicate states are harmless, and a sweep always runs, even
        /// if the flags end up as they were.
        /// </summary>
        public static void ResetStatesTo(EnumType[] setStates)
        {
            EnsureInstance();

            // Clearing first means any state not listed ends up unset.
            _instance._statesBits.SetAll(false);


            for (int n = 0; n < setStates.Length; ++n)
            {
                var index = Convert.ToInt32(setStates[n]);

                if (_instance._statesBits[index] == false)
                {
                    _instance._statesBits[index] = true;
                }
            }

            UpdateAllStateActions();
        }
        
        /// <summary>
        /// An empty argument list returns false.
        /// </summary>
        public static bool IsAnyStateSet(params EnumType[] setStates)
        {
            EnsureInstance();

            for (int n = 0; n < setStates.Length; ++n)
            {
                var index = Convert.ToInt32(setStates[n]);

                if (_instance._statesBits[index] == true)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion
    }

}
