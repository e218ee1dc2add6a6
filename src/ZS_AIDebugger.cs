/*
 * Shows the AI behaviour that the ZS_AIBehaviourManager in a parent object is currently running.
 * Every LateUpdate it compares the manager's current behaviour with the one it last displayed.
 * When they differ, it destroys the old rows and clones one hidden prefab row for each switch
 * condition of the new behaviour. It then rewrites all the texts every frame: the behaviour's name
 * and debug description, its pop description or "Can't pop", and for each row the condition and
 * its target behaviour. Any missing object is shown as "NULL".
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ZS_AIDebugger : ZS_MonoBehaviour
{
    [SerializeField]
    private Text popBehaviourText;
    [SerializeField]
    private Text currentBehaviourText;
    [SerializeField]
    private RectTransform parentNextBehaviours;
    [SerializeField]
    private RectTransform prefabNextBehaviour;

    private ZS_AIBehaviourManager aiBehaviourManager;
    private ZS_AIBehaviour currentBehaviour;
    private bool updatedCurrentBehaviour = true;

    /// <summary>
    /// Ties one cloned row to the switch condition it displays, so its texts can be refreshed every
    /// frame without rebuilding the row.
    /// </summary>
    [System.Serializable]
    private struct NextBehaviourContainer
    {
        public RectTransform parent;
        public Text condition;
        public Text result;
        public ZS_AIBehaviour.SwitchCondition switchCondition;
    }

    private List<NextBehaviourContainer> nextBehaviourList = new List<NextBehaviourContainer>( );

    protected void Awake( )
    {
        // With no manager among the parents, the component disables itself. Because of this,
        // LateUpdate never runs with a null manager.
        this.GetComponentInParent( out this.aiBehaviourManager );
        if( this.aiBehaviourManager == null )
        {
            this.enabled = false;
            return;
        }

        // The prefab is a template kept in the scene. Hiding it keeps it out of the displayed
        // list, and each clone is activated separately below.
        this.prefabNextBehaviour.gameObject.SetActive( false );
        this.UpdateUI( );
    }

    protected void LateUpdate( )
    {
        this.UpdateUI( );
    }

    private void UpdateUI( )
    {
        ZS_AIBehaviour newCurrentBehaviour = this.aiBehaviourManager.CurrentBehaviour;
        // This compares by reference, so rows are rebuilt only when the manager moves to a
        // different behaviour object, not every frame.
        this.updatedCurrentBehaviour = newCurrentBehaviour != this.currentBehaviour;

        NextBehaviourContainer nextBehaviour;

        if( this.updatedCurrentBehaviour )
        {
            this.updatedCurrentBehaviour = false;
            this.currentBehaviour = newCurrentBehaviour;

            foreach( var container in this.nextBehaviourList )
                Destroy( container.parent.gameObject );
            this.nextBehaviourList.Clear( );

            if( this.currentBehaviour != null )
            {
                foreach( ZS_AIBehaviour.SwitchCondition condition in this.currentBehaviour.SwitchConditions )
                {
                    nextBehaviour = new NextBehaviourContainer( );

                    nextBehaviour.parent = Instantiate( this.prefabNextBehaviour, this.parentNextBehaviours );
                    nextBehaviour.parent.gameObject.SetActive( true );
                    // Each row prefab must have the condition text under its first child and the
                    // result text under its second.
                    nextBehaviour.condition = nextBehaviour.parent.transform.GetChild( 0 ).GetComponentInChildren<Text>( );
                    nextBehaviour.result = nextBehaviour.parent.transform.GetChild( 1 ).GetComponentInChildren<Text>( );

                    nextBehaviour.switchCondition = condition;

                    this.nextBehaviourList.Add( nextBehaviour );
                }
            }
        }

        if( this.currentBehaviour == null )
        {
            this.popBehaviourText.text = "NULL";
            this.currentBehaviourText.text = "NULL";
        }
        else
        {
            string currentDesc = this.currentBehaviour.GetDebugDescription( );

            // A pop description is shown only for behaviour types that override GetPopDescription
            // from ZS_AIBehaviour.
            if( this.currentBehaviour.GetType( ).IsMethodOverriden( "GetPopDescription", typeof( ZS_AIBehaviour ) ) )
            {
                this.popBehaviourText.text = this.currentBehaviour.GetPopDescription( );
            }
            else
            {
                this.popBehaviourText.text = "Can't pop";
            }

            if( currentDesc == string.Empty )
            {
                this.currentBehaviourText.text = this.currentBehaviour.ToString( );
            }
            else
            {
                this.currentBehaviourText.text = this.currentBehaviour.ToString( ) + "\n" + currentDesc;
            }
        }

        // Each container is a struct copy, but its Text fields are references, so setting text on
        // the copy still updates the labels on screen.
        foreach( NextBehaviourContainer container in this.nextBehaviourList )
        {
            nextBehaviour = container;

            if( nextBehaviour.switchCondition.condition != null )
            {
                nextBehaviour.condition.text = nextBehaviour.switchCondition.condition.ToString( ) + "\n" + nextBehaviour.switchCondition.condition.GetDebugDescription( );
            }
            else
            {
                nextBehaviour.condition.text = "NULL";
            }

            if( nextBehaviour.switchCondition.targetBehaviour != null )
            {
                nextBehaviour.result.text = nextBehaviour.switchCondition.targetBehaviour.ToString( );
            }
            else
            {
                nextBehaviour.result.text = "NULL";
            }
        }
    }
}
