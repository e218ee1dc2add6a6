using UnityEngine;
using UnityEngine.Rendering;

using Effects;

// A special type of PoolableObject -> Adds the information to make a bullet
public class ZS_Bullet : ZS_PoolObject
{
    /// <summary>
    /// Set by Fire; OnKill clears owner but not OwningPlayer.
    /// </summary>
    public GameObject   owner { get; private set; }
    public ZS_ConnectedPlayerObject  OwningPlayer { get; private set; }
    protected float     totalLife;
    protected float     lifeLeft;

    // Fire acts like a second contructor
    public void Fire(ZS_ConnectedPlayerObject player, GameObject owner)
    {
        this.owner = owner;
        OwningPlayer = player;
    }
    
    // this function is called before the object leaves the scene
    // it is the place where the object is completely cleaned
    // NOT TO BE CONFUSED WITH RESET
    public override void OnKill()
    {
        base.OnKill();
        
        totalLife = 0;
        lifeLeft = 0f;
        owner = null;
    }
}
