/*
 * Maps zombie types to score and cash rewards configured as asset entries. Initialise expands each
 * entry into two dictionaries keyed by every type the entry lists, and the getters look rewards up
 * there, so Initialise must run before any getter.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "RewardContainer.asset", menuName = "ZombieSurvival/RewardContainer")]
public
class
ZS_RewardContainer : SharedScriptableObject {
    [System.Serializable]
    private
    class
    RewardStruct {
        public ZS_Score Score {
            get {
                // Creates a new ZS_Score from the database value on each access.
                return(new ZS_Score((float)this.scoreValue));
            }
        }

        public ZS_ResourceCash Cash {
            get {
                return(new ZS_ResourceCash((float)this.cashValue));
            }
        }

        [SerializeField]
        private DatabaseValueFloat  scoreValue;

        [SerializeField]
        private DatabaseValueFloat  cashValue;

        /// <summary>
        /// Every type listed here receives this entry's score and cash.
        /// </summary>
        public EZombieType[] types;
    }

    [SerializeField]
    private RewardStruct[] scoreStruct;

    private System.Collections.Generic.Dictionary<EZombieType, ZS_Score>        score;
    private System.Collections.Generic.Dictionary<EZombieType, ZS_ResourceCash> cash;

    public
    void
    Initialise() {
        this.score = new System.Collections.Generic.Dictionary<EZombieType, ZS_Score>();
        this.cash = new System.Collections.Generic.Dictionary<EZombieType, ZS_ResourceCash>();

        foreach(RewardStruct pair in this.scoreStruct) {
            foreach(EZombieType type in pair.types) {
                // Dictionary.Add throws if a type appears in more than one entry; calling
                // Initialise again starts from fresh dictionaries.
                this.score.Add( type, pair.Score );
                this.cash.Add( type, pair.Cash );
            }
        }
    }

    public ZS_ResourceCash GetCashWorth(EZombieType type) {
        // A type listed in no entry makes the indexer throw KeyNotFoundException.
        return(this.cash[type]);
    }
    public ZS_Score GetScoreWorth(EZombieType type) {
        return(this.score[type]);
    }
}
