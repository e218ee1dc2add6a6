using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Sits beside an Animator: sets and reads its parameters, and passes the animation events to the
/// listeners of each event name. Animation clips call OnEvent with the event name in the string
/// parameter; an event that carries an argument writes it after a colon, e.g. "PlayAudio:Footstep".
/// </summary>
[RequireComponent(typeof(Animator))]
public class AnimatorEvents : MonoBehaviour
{
    private const char kArgumentSeparator = ':';

    private readonly Dictionary<string, List<Delegate>> listeners = new Dictionary<string, List<Delegate>>();
    private Animator animator;

    public float speed { get { return Animator.speed; } }

    public AnimatorUpdateMode updateMode { get { return Animator.updateMode; } }

    public Animator Animator
    {
        get
        {
            if (animator == null)
            {
                animator = GetComponent<Animator>();
            }
            return animator;
        }
    }

    public void ListenForEvent(string eventName, UnityAction action)
    {
        AddListener(eventName, action);
    }

    /// <summary>
    /// The listener gets the event's argument converted to T.
    /// </summary>
    public void ListenForEvent<T>(string eventName, UnityAction<T> action)
    {
        AddListener(eventName, action);
    }

    public void UnlistenForEvent(string eventName, UnityAction action)
    {
        RemoveListener(eventName, action);
    }

    public void UnlistenForEvent<T>(string eventName, UnityAction<T> action)
    {
        RemoveListener(eventName, action);
    }

    /// <summary>
    /// Called by the animation events (and by ZS_AnimatorNotifier for state machine enter and exit).
    /// </summary>
    public void OnEvent(AnimationEvent animationEvent)
    {
        string eventName = animationEvent.stringParameter ?? "";
        string argument = "";
        int separator = eventName.IndexOf(kArgumentSeparator);
        if (separator >= 0)
        {
            argument = eventName.Substring(separator + 1);
            eventName = eventName.Substring(0, separator);
        }

        if (!listeners.TryGetValue(eventName, out List<Delegate> list))
        {
            return;
        }
        // A copy, so listeners may stop listening while being called.
        foreach (Delegate listener in list.ToArray())
        {
            if (listener is UnityAction action)
            {
                action();
            }
            else
            {
                Type argumentType = listener.GetType().GetGenericArguments()[0];
                listener.DynamicInvoke(Convert.ChangeType(argument, argumentType, System.Globalization.CultureInfo.InvariantCulture));
            }
        }
    }

    private void AddListener(string eventName, Delegate action)
    {
        if (!listeners.TryGetValue(eventName, out List<Delegate> list))
        {
            list = new List<Delegate>();
            listeners.Add(eventName, list);
        }
        list.Add(action);
    }

    private void RemoveListener(string eventName, Delegate action)
    {
        if (listeners.TryGetValue(eventName, out List<Delegate> list))
        {
            list.Remove(action);
        }
    }

    public void SetBool(AnimatorVariable variable, bool value) { Animator.SetBool(variable.Hash, value); }
    public void SetBool(ref AnimatorVariable variable, bool value) { Animator.SetBool(variable.Hash, value); }
    public void SetFloat(AnimatorVariable variable, float value) { Animator.SetFloat(variable.Hash, value); }
    public void SetFloat(ref AnimatorVariable variable, float value) { Animator.SetFloat(variable.Hash, value); }
    public void SetFloat(ref AnimatorVariable variable, float value, float dampTime, float deltaTime) { Animator.SetFloat(variable.Hash, value, dampTime, deltaTime); }
    public void SetInt(AnimatorVariable variable, int value) { Animator.SetInteger(variable.Hash, value); }
    public void SetInt(ref AnimatorVariable variable, int value) { Animator.SetInteger(variable.Hash, value); }
    public void SetTrigger(AnimatorVariable variable) { Animator.SetTrigger(variable.Hash); }
    public void SetTrigger(ref AnimatorVariable variable) { Animator.SetTrigger(variable.Hash); }
    public bool GetBool(AnimatorVariable variable) { return Animator.GetBool(variable.Hash); }
    public bool GetBool(ref AnimatorVariable variable) { return Animator.GetBool(variable.Hash); }
    public float GetFloat(AnimatorVariable variable) { return Animator.GetFloat(variable.Hash); }
    public float GetFloat(ref AnimatorVariable variable) { return Animator.GetFloat(variable.Hash); }
}
