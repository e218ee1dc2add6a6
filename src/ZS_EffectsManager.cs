/*
 * Runs timed effects and routes them to interested receivers through two registries keyed by type.
 * Receivers are filed under the type argument used at registration, and active effects under their
 * runtime type. AddEffect starts and lists an effect, and the ExternalUpdate callback is switched
 * on while any effect list has entries. OnExternalUpdate then ticks each effect, and effects reach
 * receivers through ForEach. RemoveEffect ends an effect and nulls its slot instead of removing
 * it, which keeps indices stable during a tick; the next tick compacts those nulls. Disabling the
 * component kills every effect and raises a global notification.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class ZS_EffectsManager : ZS_MonoBehaviour, ZS_IDisableInterface, IOnExternalUpdate
{
    /// <summary>
    /// Base for effects run by the manager. AddEffect calls Start, which stores the manager, and
    /// OnExternalUpdate calls Update every frame until Kill goes through RemoveEffect, which calls
    /// End. ownedManager is null before Start, so the protected helpers work only after the effect
    /// has been added.
    /// </summary>
    public class ZS_Effect
    {
        public bool AllowMultipleInstances
        {
            get;
            private set;
        }

        protected ZS_EffectsManager ownedManager;

        public ZS_Effect(bool allowMultipleInstances = true)
        {
            AllowMultipleInstances = allowMultipleInstances;
        }

        public virtual void Start(ZS_EffectsManager _ownedManager)
        {
            ownedManager = _ownedManager;
        }

        public virtual void Update(float deltaTime)
        {
        }

        public virtual void End()
        {
        }

        /// <summary>
        /// Creates and stores an empty receiver list for T if none exists, unlike GetExistingList,
        /// which returns null in that case.
        /// </summary>
        protected List<ZS_IEffect> GetList<T>() where T : ZS_IEffect
        {
            return ZS_EffectsManager.GetValidList(ownedManager.listReceivers, typeof(T));
        }

        protected List<ZS_IEffect> GetExistingList<T>() where T : ZS_IEffect
        {
            return ZS_EffectsManager.GetExistingList(ownedManager.listReceivers, typeof(T));
        }

        /// <summary>
        /// Indexes against the live Count, so a receiver registered during a callback is also
        /// called in the same pass. The cast holds because RegisterReceiver&lt;T&gt; files only T
        /// instances under typeof(T).
        /// </summary>
        protected void ForEach<T>(Action<T> action) where T:ZS_IEffect
        {
            List<ZS_IEffect> list = GetExistingList<T>();
            if (list != null)
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    ZS_IEffect element = list[i];
                    if (element != null)
                    {
                        action((T)element);
                    }
                }
            }
        }

        /// <summary>
        /// Lets an object receive each receiver through Call instead of a delegate; the loop below
        /// behaves like the Action overload.
        /// </summary>
        public interface ForeachHelper<T>
        {
            void Call(T callback);
        }

        protected void ForEach<T>(ForeachHelper<T> action) where T : ZS_IEffect
        {
            List<ZS_IEffect> list = GetExistingList<T>();
            if (list != null)
            {
                for (int i = 0; i < list.Count; ++i)
                {
                    ZS_IEffect element = list[i];
                    if (element != null)
                    {
                        action.Call((T)element);
                    }
                }
            }
        }

        protected int GetNumberOfReceivers<T>() where T : ZS_IEffect
        {
            List<ZS_IEffect> list = GetExistingList<T>();
            if (list != null)
            {
                return list.Count;
            }
            return 0;
        }

        /// <summary>
        /// Counts the slots in the list for exactly type T, including null slots that RemoveEffect
        /// leaves until the next update pass compacts them.
        /// </summary>
        protected int GetNumberOfEffectsActive<T>() where T : ZS_Effect
        {
            List<ZS_Effect> list = ZS_EffectsManager.GetExistingList<ZS_Effect>(ownedManager.listEffects, typeof(T));
            if (list != null)
            {
                return list.Count;
            }
            return 0;
        }

        private void KillInternal()
        {
            ownedManager.RemoveEffect(this);
        }
        /// <summary>
        /// An override that never calls the base leaves the effect listed and End uncalled.
        /// </summary>
        public virtual void Kill()
        {
            KillInternal();
        }

        /// <summary>
        /// Goes through the virtual Kill, so subclass overrides also apply to self-destruction.
        /// </summary>
        protected void DestroySelf()
        {
            Kill();
        }
    }

    /// <summary>
    /// Effect limited to one live instance per type (AllowMultipleInstances is false). Its lifetime
    /// follows a reference count kept on that single instance, which GetNonStackEffect can fetch.
    /// </summary>
    public class ZS_NonStackEffect : ZS_Effect
    {
        /// <summary>
        /// When true, the next Increment or Decrement that leaves a non-zero count clears it and
        /// calls OnRefCountRevive.
        /// </summary>
        public bool shouldDestroy = false;

        private int refCount = 0;
        public int RefCount { get { return refCount; } }

        public ZS_NonStackEffect() : base(false)
        {
        }

        protected void CallOn<T>(Action<T> action) where T:ZS_IEffect
        {
            ForEach(action);
        }

        protected virtual void OnRefCountDestroy()
        {
            DestroySelf();
        }

        protected virtual void OnRefCountRevive()
        {
        }

        protected virtual void AddContext(object context)
        {

        }

        protected virtual void RemoveContext(object context)
        {

        }

        /// <summary>
        /// The context hook runs after the count changes and before the zero check. Only an exact
        /// zero destroys: Increment(ctx, 2) then Decrement(ctx) leaves 1 and keeps the effect, and
        /// a second Decrement reaches 0 and calls OnRefCountDestroy, which by default kills the
        /// effect.
        /// </summary>
        public void Increment(object context, int increment = 1)
        {
            refCount += increment;
            AddContext(context);
            if (refCount == 0)
            {
                OnRefCountDestroy();
            }
            else
            {
                if (shouldDestroy)
                {
                    shouldDestroy = false;
                    OnRefCountRevive();
                }
            }
        }

        /// <summary>
        /// Mirrors Increment with the amount subtracted. A decrement that skips past zero, say from
        /// 1 by 2 to -1, does not destroy the effect.
        /// </summary>
        public void Decrement(object context, int decrement = 1)
        {
            refCount -= decrement;
            RemoveContext(context);
            if (refCount == 0)
            {
                OnRefCountDestroy();
            }
            else
            {
                if (shouldDestroy)
                {
                    shouldDestroy = false;
                    OnRefCountRevive();
                }
            }
        }
    }

    /// <summary>
    /// Drives OnExternalUpdate; UpdateExternalUpdate turns its callback on while any effect list
    /// has entries.
    /// </summary>
    [SerializeField]
    private ExternalUpdate externalUpdate;

    /// <summary>
    /// A subclass effect is keyed by its own runtime type, so it gets a list separate from its base
    /// type.
    /// </summary>
    private Dictionary<Type, List<ZS_IEffect>    >listReceivers   = new Dictionary<Type, List<ZS_IEffect>>();
    private Dictionary<Type, List<ZS_Effect>    > listEffects    = new Dictionary<Type, List<ZS_Effect>>();

    #region MonoBehaviour

    protected void OnDisable()
    {
        // Iterating backwards keeps indices valid. Kill nulls the slot through RemoveEffect, and
        // slots that are already null are removed outright here.
        foreach (KeyValuePair<Type, List<ZS_Effect> > pair in listEffects)
        {
            List<ZS_Effect> list = pair.Value;

            for (int i = list.Count - 1; i >= 0; --i)
            {
                ZS_Effect element = list[i];
                if (element != null)
                {
                    element.Kill();
                }
                else
                {
                    list.RemoveAt(i);
                }
            }
        }
        // Re-evaluates the per-frame callback after the kills.
        UpdateExternalUpdate();

        // Notifies global ZS_IOnEffectManagerDisable listeners only when the callback system
        // reports it should.
        if (GlobalCallbackSystem.CallbackSystemHelperBase<ZS_IOnEffectManagerDisable>.ShouldCall())
        {
            ZS_IOnEffectManagerDisableHelper.Call(this);
        }
    }

    protected override void OnValidate()
    {
        base.OnValidate();

        if (externalUpdate == null)
        {
            // Fills the reference in the editor through GetOrAddComponent when it is unset.
            externalUpdate = GetOrAddComponent<ExternalUpdate>();
        }
    }
    #endregion //MonoBehaviour

    #region ZS_EffectsManager
    private void UpdateExternalUpdate()
    {
        bool shouldUpdateManualy = false;

        foreach(KeyValuePair<Type, List<ZS_Effect> > pair in listEffects)
        {
            // Counts include null slots left by RemoveEffect, so a list whose effects were all
            // removed keeps the callback on until OnExternalUpdate compacts it.
            if (pair.Value.Count > 0)
            {
                shouldUpdateManualy = true;
                break;
            }
        }

        if (externalUpdate != null)
        {
            externalUpdate.SetCallback(this, shouldUpdateManualy);
        }
    }

    /// <summary>
    /// Ticks every effect with Time.deltaTime, then compacts the null slots that RemoveEffect
    /// leaves behind.
    /// </summary>
    void IOnExternalUpdate.OnExternalUpdate()
    {
        foreach (KeyValuePair<Type, List<ZS_Effect>> pair in listEffects)
        {
            List<ZS_Effect> list = pair.Value;

            // Captured before ticking, so effects appended during this pass are not ticked until
            // the next frame and are left out of the compaction scan.
            int count = list.Count;

            for(int i = 0; i < count; ++i)
            {
                ZS_Effect element = list[i];
                if (element != null)
                {
                    element.Update(Time.deltaTime);
                }

            }
            //Remove must be outside entire list loop because Removing an element can change the size of the list
            for (int i = 0; i < count; ++i)
            {
                if (list[i] == null)
                {
                    list.RemoveAt(i);
                    // Stepping i and count back rechecks the element that shifted into slot i.
                    --i;
                    --count;
                }
            }
        }
    }

    public void RegisterReceiver<T>(T receiver) where T : ZS_IEffect
    {
        // The key is typeof(T), the type argument at the call, not the receiver's runtime type, so
        // effects must query the same type for ForEach to find the receiver.
        List<ZS_IEffect> list = GetValidList<ZS_IEffect>(listReceivers, typeof(T));

        if (list.Contains(receiver))
        {
            Debug.LogWarning("Trying to add a receiver that is already within the list");
            return;
        }
        list.Add(receiver);
    }

    public void UnregisterReceiver<T>(T receiver) where T : ZS_IEffect
    {
        List<ZS_IEffect> list = GetExistingList<ZS_IEffect>(listReceivers, typeof(T));

        if ((list == null) || !list.Contains(receiver))
        {
            Debug.LogWarning("Trying to remove a receiver that is not within the list");
            return;
        }
        // The list stays in the dictionary even when emptied, so AnyReceiversFor<T> still returns
        // true afterwards.
        list.Remove(receiver);
    }

    /// <summary>
    /// Decided by the first live effect stored under exactly typeof(T). When there is none, adding
    /// is allowed.
    /// </summary>
    public bool CanAddEffect<T>() where T : ZS_Effect
    {
        List<ZS_Effect> list = GetExistingList<ZS_Effect>(listEffects, typeof(T));

        if (list != null)
        {
            foreach (ZS_Effect element in list)
            {
                if (element != null)
                {
                    return element.AllowMultipleInstances;
                }
            }
        }
        return true;
    }

    public bool AnyReceiversFor<T>() where T : ZS_IEffect
    {
        return GetExistingList<ZS_IEffect>(listReceivers, typeof(T)) != null;
    }

    /// <summary>
    /// Returns the first live effect stored under exactly typeof(T), or null. The cast matches
    /// because that list holds only objects whose runtime type is T.
    /// </summary>
    public T GetNonStackEffect<T>() where T : ZS_Effect
    {
        List<ZS_Effect> list = GetExistingList<ZS_Effect>(listEffects, typeof(T));

        if (list != null)
        {
            foreach (ZS_Effect element in list)
            {
                if (element != null)
                {
                    return (T)element;
                }
            }
        }
        return null;
    }

    public void AddEffect(ZS_Effect effect)
    {
        // Keyed by runtime type, which matches the keys that CanAddEffect and GetNonStackEffect
        // look up.
        List<ZS_Effect> list = GetValidList<ZS_Effect>(listEffects, effect.GetType());

        // A rejected single-instance effect is never started, and the external-update state is
        // left untouched.
        if (!effect.AllowMultipleInstances)
        {
            foreach(ZS_Effect existingEffect in list)
            {
                if (existingEffect != null)
                {
                    Debug.LogError("Only 1 effect of type " + effect.GetType().Name + " is allowed", this);
                    return;
                }
            }
        }

        if (list.Contains(effect))
        {
            Debug.LogWarning("Trying to add a effect that is already within the list");
        }
        else
        {
            // Start runs before the effect is listed, so counts taken inside Start do not include
            // it.
            effect.Start(this);
            list.Add(effect);
        }

        UpdateExternalUpdate();
    }

    public void RemoveEffect(ZS_Effect effect)
    {
        List<ZS_Effect> list = GetExistingList<ZS_Effect>(listEffects, effect.GetType());

        if ((list == null) || !list.Contains(effect))
        {
            Debug.LogWarning("Trying to remove a effect that is not within the list");
        }
        else
        {
            // End runs while the effect is still listed. The slot is then nulled rather than
            // removed, so an OnExternalUpdate pass in progress keeps its indices.
            effect.End();
            for (int i = 0; i < list.Count; ++i)
            {
                if (list[i] == effect)
                {
                    list[i] = null;
                    break;
                }
            }
        }

        UpdateExternalUpdate();
    }

    /// <summary>
    /// Returns null when the type has no list yet.
    /// </summary>
    internal static List<T> GetExistingList<T>(Dictionary<Type, List<T>> bigList, Type inputType)
    {
        List<T> list;
        bigList.TryGetValue(inputType, out list);
        return list;
    }

    /// <summary>
    /// Creates, stores and returns an empty list for a new type.
    /// </summary>
    private static List<T> GetValidList<T>(Dictionary<Type, List<T>> bigList, Type inputType)
    {
        List<T> list = GetExistingList<T>(bigList, inputType);
        if (list == null)
        {
            List<T> newList = new List<T>();
            bigList[inputType] = newList;
            return newList;
        }

        return list;
    }
    #endregion //ZS_EffectsManager

    #region ZS_IDisableInterface
    void ZS_IDisableInterface.OnDisable(bool shouldDisable)
    {
        // Setting enabled to false makes Unity call OnDisable above, which kills all effects.
        enabled = !shouldDisable;
    }
    #endregion //ZS_IDisableInterface
}
