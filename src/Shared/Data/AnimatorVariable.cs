using System;
using UnityEngine;

/// <summary>
/// The name of an animator parameter or event with its hash, worked out once. Declared from a
/// string: static AnimatorVariable kFiring = "Firing";
/// </summary>
[Serializable]
public struct AnimatorVariable
{
    [SerializeField]
    private string variableName;

    [NonSerialized]
    private int hash;

    [NonSerialized]
    private bool hashed;

    public AnimatorVariable(string variableName)
    {
        this.variableName = variableName;
        hash = Animator.StringToHash(variableName);
        hashed = true;
    }

    public string VariableName { get { return variableName; } }

    /// <summary>
    /// A copy made by the serializer has no hash yet: it is worked out on first use.
    /// </summary>
    public int Hash
    {
        get
        {
            if (!hashed)
            {
                hash = Animator.StringToHash(variableName);
                hashed = true;
            }
            return hash;
        }
    }

    public static implicit operator AnimatorVariable(string variableName)
    {
        return new AnimatorVariable(variableName);
    }

    /// <summary>
    /// Lets the variable be handed straight to the Animator's methods that take a parameter id.
    /// </summary>
    public static implicit operator int(AnimatorVariable variable)
    {
        return variable.Hash;
    }

    public override string ToString()
    {
        return variableName;
    }
}
