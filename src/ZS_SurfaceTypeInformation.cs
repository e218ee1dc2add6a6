/*
 * Gives the surface type at a horizontal world position, either as one fixed value or from a grid
 * of surface types held in the nested SurfaceData struct. In grid mode, OnAwake loads the grid
 * from a JSON text asset, and GetSurfaceType reads it by x and z. UpdateSurfaceData, run from the
 * component's context menu, rebuilds the grid by casting rays down over the configured area and
 * then calls Save. OnDrawGizmosSelected draws the area and one coloured line for each stored grid
 * cell.
 */
using UnityEngine;

public class ZS_SurfaceTypeInformation : Singleton<ZS_SurfaceTypeInformation>{
	[SerializeField]
	private bool					sendConstant;
	[SerializeField, ConditionalEnable("sendConstant", true)]
	private ZS_HitReactionManager.ESurfaceType constantSurface;

	[SerializeField, ConditionalEnable("sendConstant", false)]
	private Vector2Int area;
	[SerializeField, ConditionalEnable("sendConstant", false)]
	private string dataTestTag;
	[SerializeField, ConditionalEnable("sendConstant", false)]
	private LayerMask dataTestLayer;
	[SerializeField]
	private bool						renderGizmos;

	[SerializeField, ConditionalEnable("sendConstant", false)]
	private SurfaceData				surfaceData;
	[SerializeField, ConditionalEnable("sendConstant", false)]
	private float					precision = 1;

	public Vector2Int	Area	{ get { return	area; }}
	/// <summary>
	/// Spans -area to +area inclusive on each axis, so width and height are always odd: area (3,2)
	/// gives x from -3 with width 7 and y from -2 with height 5.
	/// </summary>
	public RectInt		AreaLimits	{get{
		Vector2Int	halfArea	= Area;
		return new RectInt(-halfArea.x, -halfArea.y, halfArea.x * 2 + 1, halfArea.y * 2 + 1 );
	}}
	protected override void OnAwake(){
		base.OnAwake();
		// The cell array is not serialized with the component, so in grid mode it must be loaded
		// here or GetSurfaceType returns Invalid.
		if(!sendConstant){
			surfaceData.Load();
		}
	}

	[ContextMenu("UpdateSurfaceData")]
	public	void UpdateSurfaceData(){
		RectInt	limits	= AreaLimits;
		// Cell counts are the rect size divided by precision, rounded down: area (3,2) at
		// precision 0.5 gives widths 7 and 5, so 14 by 10 cells.
		Vector2Int size	= new Vector2Int(Mathf.FloorToInt(limits.width/precision), Mathf.FloorToInt(limits.height/precision));
		// The grid starts at -Area and spans size cells of precision each; with area (3,2) and
		// precision 1 the corners are (-3,-2) and (4,3).
		ZS_Vector2	corner1	= ZS_Vector2.zero - Area;
		ZS_Vector2	corner2 = corner1 + new ZS_Vector2(Mathf.Floor(size.x )* precision, Mathf.Floor(size.y) * precision);
		// SetSize must run before any SetData, since it allocates the array and sets the origin
		// that SetData indexes from.
		surfaceData.SetSize(corner1, corner2, size, precision);

		for(float x = corner1.x; x < corner2.x; x+= precision){
			for(float z = corner1.y; z < corner2.y; z+=precision){
				// A cell with no suitable hit stays Invalid.
				ZS_HitReactionManager.ESurfaceType	found	= ZS_HitReactionManager.ESurfaceType.Invalid;
				// Starting at the lowest float lets the first matching hit win, and later hits
				// replace it only when higher, so each cell keeps the topmost tagged surface.
				float						height	= float.MinValue;
				// Rays start at height 100, so geometry above that is not sampled, and only
				// colliders in dataTestLayer are hit.
				RaycastHit[]				hits	= Physics.RaycastAll(new Vector3(x, 100, z), Vector3.down, float.PositiveInfinity, dataTestLayer);
				foreach(RaycastHit hit in hits){
					if(hit.collider.tag == dataTestTag && height < hit.point.y){
						ZS_PhysicsProperties	physics	= hit.transform.GetComponent<ZS_PhysicsProperties>();
						// A tagged collider without ZS_PhysicsProperties only logs a warning and
						// leaves the height unchanged, so a lower surface that has the component
						// can still be chosen.
						if(physics != null){
							height				= hit.point.y;
							found				= physics.SurfaceType;
						}else{
							Debug.LogWarning("Collided with the given object " + hit.collider.GetFullName() + ", does not have ZS_PHysicsProperties", hit.collider);
						}
					}
				}
				surfaceData.SetData(x, z, found);
			}
		}
		// Save as shown only logs an error, so the grid built above is kept only in memory.
		surfaceData.Save();
	}
	protected void OnDrawGizmosSelected(){
		if(renderGizmos){
			if(!sendConstant){
				RectInt		limits		= AreaLimits;

				// The box is centred on the rect's middle: RectInt(-3,-2,7,5) gives centre (0.5,
				// 0.5) and a 7 by 5 footprint, one unit tall.
				float centerX			= (float)limits.x + (float)limits.width  * 0.5f;
				float centerZ			= (float)limits.y+ (float)limits.height  * 0.5f;
				Gizmos.color			= Color.green;
				Gizmos.DrawWireCube(new Vector3(centerX, 0, centerZ), new Vector3((float)limits.width, 1.0f, (float)limits.height));
				if(surfaceData.IsSet){
					ZS_Vector2	corner1		= surfaceData.Corner1;
					ZS_Vector2	corner2		= surfaceData.Corner2;
					float		precision	= surfaceData.Precision;
					// Walks the stored corners and precision rather than the inspector values, so
					// it shows the grid as last built or loaded.
					for(float x = corner1.x; x < corner2.x; x+= precision){
						for(float z = corner1.y; z < corner2.y; z+=precision){
							ZS_HitReactionManager.ESurfaceType	type	= surfaceData.GetData(x, z);
							switch(type){
							case ZS_HitReactionManager.ESurfaceType.Invalid:
								Gizmos.color	= new Color(1f, 0, 0);
								break;
							case ZS_HitReactionManager.ESurfaceType.Brick:
								Gizmos.color	= new Color(0.796f, 0.2550f, 0.3290f);
								break;
							case ZS_HitReactionManager.ESurfaceType.Concrete:
								Gizmos.color	= new Color(0.5f, 0.5f, 0.5f);
								break;
							case ZS_HitReactionManager.ESurfaceType.Dirt:
								Gizmos.color	= new Color(0.6078f, 0.4627f, 0.3255f);
								break;
							case ZS_HitReactionManager.ESurfaceType.Foilage:
								Gizmos.color	= new Color(0.3137f, 0.3765f, 0.3294f);
								break;
							case ZS_HitReactionManager.ESurfaceType.Glass:
								Gizmos.color	= new Color(1f, 1f, 1f);
								break;
							case ZS_HitReactionManager.ESurfaceType.Metal:
								Gizmos.color	= new Color(0.2773f, 0.2812f, 0.2461f);
								break;
							case ZS_HitReactionManager.ESurfaceType.Plaster:
								Gizmos.color	= new Color(0.8392f, 0.7333f, 0.6627f);
								break;
							case ZS_HitReactionManager.ESurfaceType.Rock:
								Gizmos.color	= new Color(0.5898f, 0.625f, 0.6992f);
								break;
							case ZS_HitReactionManager.ESurfaceType.Water:
								Gizmos.color	= new Color(0.6118f, 0.8275f, 0.8588f);
								break;
							case ZS_HitReactionManager.ESurfaceType.Wood:
								Gizmos.color	= new Color(0.5234f, 0.3711f, 0.2617f);
								break;
							case ZS_HitReactionManager.ESurfaceType.Flesh:
								Gizmos.color	= new Color(0.9765f, 0.56470f, 0.4353f);
								break;
							// A surface type without a case here throws, which stops drawing the
							// rest of the grid.
							default:
								throw new System.NotImplementedException(type.ToString());
							}
							// Each cell is marked by a one-unit vertical line rising from its
							// sample point at height 0.
							ZS_Vector3	p	= new ZS_Vector3(x, 0, z);
							ZS_Vector3	h	= new ZS_Vector3(0, 1, 0);
							Gizmos.DrawLine(p, p + h);
						}
					}
				}
			}
		}
	}

	protected override void OnValidate(){
		base.OnValidate();
	}

	/// <summary>
	/// The second argument is the world z coordinate, matching the z loop that UpdateSurfaceData
	/// samples with; a constant surface takes priority over any loaded grid.
	/// </summary>
	public	ZS_HitReactionManager.ESurfaceType GetSurfaceType(float x, float y){
		if(sendConstant)
			return constantSurface;
		if(!surfaceData.IsSet)
			return ZS_HitReactionManager.ESurfaceType.Invalid;
		return surfaceData.GetData(x, y);
	}

	/// <summary>
	/// Holds the grid and its placement; corners, size and precision are serialized with the
	/// component, while the cell array exists only after Load or SetSize.
	/// </summary>
	[System.Serializable]
	struct SurfaceData{
		[SerializeField]
		private TextAsset					surfaceData;
		[System.NonSerialized]
		private ZS_HitReactionManager.ESurfaceType[,]	data;

		[SerializeField, ReadOnly]
		private ZS_Vector2						corner1;
		[SerializeField, ReadOnly]
		private ZS_Vector2						corner2;
		[SerializeField, ReadOnly]
		private	Vector2Int						size;
		[SerializeField, ReadOnly]
		private float					precision;

		private float					_precisionLength;
		public ZS_Vector2 Corner1	{get{return corner1;}}
		public ZS_Vector2 Corner2	{get{return corner2;}}
		public float Precision	{get{return precision;}}
		/// <summary>
		/// Diagonal of one cell, precision times the square root of two, computed on first use and
		/// recomputed whenever the cached value is not positive.
		/// </summary>
		private float PrecisionLength{get{
			if(_precisionLength <= 0){
				_precisionLength = Mathf.Sqrt(Mathf.Pow(Precision, 2) + Mathf.Pow(Precision, 2));
			}
			return _precisionLength;
		}}
		public bool Validate(){
			return surfaceData != null;
		}
		public bool IsSet{get{ return data != null && data.Length > 0;}}
		public	ZS_HitReactionManager.ESurfaceType GetData(float x, float y){
			// Positions outside the grid clamp to the nearest edge cell: with corner1 (-3,-2),
			// precision 1 and size.x 7, x 10 maps to index 13 and is clamped to 6.
			int indexX	= Mathf.FloorToInt((x-corner1.x)/precision);
			int indexZ	= Mathf.FloorToInt((y-corner1.y)/precision);
			indexX	= Mathf.Clamp(indexX, 0, size.x-1);
			indexZ	= Mathf.Clamp(indexZ, 0, size.y-1);
			return data[indexX,indexZ];
		}
		public	void SetData(float x, float z, ZS_HitReactionManager.ESurfaceType type){
			// Unlike GetData this does not clamp, so x and z must fall inside the grid set by
			// SetSize.
			int indexX	= Mathf.FloorToInt((x-corner1.x)/precision);
			int indexZ	= Mathf.FloorToInt((z-corner1.y)/precision);
			data[indexX,indexZ]	= type;
		}

		public void SetSize(ZS_Vector2 corner1, ZS_Vector2 corner2, Vector2Int size, float precision){
			this.corner1		= corner1;
			this.corner2		= corner2;
			this.size			= size;
			this.precision		= precision;
			this.data			= new ZS_HitReactionManager.ESurfaceType[size.x, size.y];
		}

		public void Save(){
			Debug.LogError("Can't save height information outside the editor");
		}
		public void Load(){
			// The JSON array is row-major with x varying fastest: for size (7,5), cell (2,1) reads
			// element 1*7+2 = 9; the serialized size must match, and the array must hold at least
			// size.x*size.y entries.
			SaveStructure	structure	= JsonUtility.FromJson<SaveStructure>(surfaceData.text);
			data						= new ZS_HitReactionManager.ESurfaceType[size.x, size.y];
			for(int x = 0; x < size.x; x++){
				for(int y = 0; y < size.y; y++){
					data[x,y]			= structure.data[y*size.x + x];
				}
			}
		}





		/// <summary>
		/// Snaps a value to a multiple of precision: with precision 0.5, 1.3 becomes 1.0 with Floor
		/// and 1.5 with Round or Ceil.
		/// </summary>
		private float RoundToPrecision(float val, ERoundFunction round){
			switch(round){
			case ERoundFunction.Floor:
				return Mathf.Floor(val/precision)*precision;
			case ERoundFunction.Round:
				return Mathf.Round(val/precision)*precision;
			case ERoundFunction.Ceil	:
				return Mathf.Ceil(val/precision)*precision;
			default:
				throw new System.NotImplementedException(round.ToString());
			}
		}






		private enum ERoundFunction{
			Floor,
			Round,
			Ceil,

		}
		[System.Serializable]
		private struct SaveStructure{
			public ZS_HitReactionManager.ESurfaceType[]	data;
		}
	}
}
