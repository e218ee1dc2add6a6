/*
 * Defines an effect type that passes true to the base ZS_Effect constructor.
 */
namespace Effects {
    public class ZS_Effec_TakeDamage : ZS_EffectsManager.ZS_Effect
    {
        public ZS_Effec_TakeDamage() : base(true) { }


    }
}
