/*
 * Accepts damage only from characters farther away than distanceThatCanShoot. With 10, an attacker
 * at exactly 10 units is refused and one at 10.5 is accepted. The range is drawn as a red sphere
 * when the object is selected.
 */
using UnityEngine;

public class ZS_ShootThroughHealth : ZS_Health {

    [SerializeField]
    private float distanceThatCanShoot = 10;

    protected void OnDrawGizmosSelected () {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere (this.transform.position, distanceThatCanShoot);
    }

    public override bool CanTakeDamage (ZS_CharacterControl character) {
        var vector = this.transform.position - character.transform.position;
        var distance = vector.magnitude;
        return distance > distanceThatCanShoot;
    }
}
