/*
 * Binds the LOD data base to concrete renderer and mesh-holding component types, both cached from
 * this GameObject. GetRenderer returns the renderer, and SetMesh forwards to the subclass's typed
 * SetMesh on the mesh holder.
 */
using UnityEngine;

public abstract class ZS_LODSystem<TRendererType, TMeshType> : ZS_LODSystemData where TRendererType : Renderer where TMeshType : Component {
	#region Editor
	[SerializeField, HideInInspector]
	private CachedComponent<TMeshType>	targetObject;
	[SerializeField, HideInInspector]
	private CachedComponent<TRendererType>	sourceObject;
	public TMeshType TargetObject { get { return targetObject.GetComponent; } }
	public TRendererType SourceObject { get { return sourceObject.GetComponent; } }

	public ZS_LODSystem() : base() {
		targetObject	= new CachedComponent<TMeshType>(this, ESourceOfCachedComponent.GetComponentThroughThis);
		sourceObject	= new CachedComponent<TRendererType>(this, ESourceOfCachedComponent.GetComponentThroughThis);
	}

	#endregion

	public override Renderer GetRenderer() {
		return SourceObject;
	}

	protected abstract Mesh GetOriginalMesh(TMeshType thisMesh);

	protected override void SetMesh(Mesh mesh) {
		SetMesh(TargetObject, mesh);
	}

	protected abstract void SetMesh(TMeshType thisMesh, Mesh targetMesh);

	/// <summary>
	/// Returns null for a null object. With isRoot set, it reads the component from g itself;
	/// otherwise it reads it from a descendant named like this GameObject, printing the hierarchy
	/// and a warning when none matches.
	/// </summary>
	private TMeshType GetMeshSource(GameObject g) {
		if(g == null) {
			return default;
		}
		if (isRoot) {
			return g.GetComponent<TMeshType>();
		}
		var findObject = ZS_GameUtilities.Find(g.transform, gameObject.name, true);
		if(findObject == null) {
			ZS_Utilities.PrintoutHierarchy(g.transform);

			Debug.LogWarning("Failed to find a matching object of name " + gameObject.name + " on object " + g.GetFullName(), this);
			return default;
		}
		return findObject.GetComponent<TMeshType>();
	}
}
