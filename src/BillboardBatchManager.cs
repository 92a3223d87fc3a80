using System.Collections.Generic;
using System;
using UnityEngine;

// A collection of game objects to be batched into a single mesh

internal class BillboardCollection {
    /// <summary>
    /// Starts with room for 1024 objects to avoid regrowing while collecting.
    /// </summary>
    private List<GameObject> mBillboardList = new List<GameObject>(1024);

    /// <summary>
    /// Gets all the game objects in the list
    /// </summary>
    public List<GameObject> BillboardList
    {
        get { return mBillboardList; }
    }

    /// <summary>
    /// Adds a game object to the list
    /// </summary>
    public void Add( GameObject billboard ) {
        mBillboardList.Add( billboard );
    }
}

// A combined mesh of all the game objects

internal class CombinedBillboard {
    private const string kShaderName = "Custom/BillboardBatchAlpha";
	private GameObject mBillboard;
    private Mesh mMesh;
    private MeshFilter mMeshFilter;
    private MeshRenderer mMeshRenderer;

    /// <summary>
    /// builds a combined mesh of all the game objects
    /// </summary>
    public GameObject Create( BillboardCollection collection ) {
        // An empty collection gives null, and the caller checks for it.
        int count = collection.BillboardList.Count;
        if ( count <= 0 ) 
            return null;

        // iterate over the number of collected objects and collect the required data for each one.

        // vertex count
        int vertCount = count * 4; // 4 vertices per billboard

        // Sizes are per billboard: 4 vertices and 6 indices, so 10 billboards give 40 vertices and
        // 60 indices.
        Vector3[] verts = new Vector3[ vertCount ];
        Color[] colors = new Color[ vertCount ];
        Vector2[] uvs = new Vector2[ vertCount ];
        Vector2[] uv2s = new Vector2[ vertCount ];
        Vector3[] normals = new Vector3[ vertCount ];

        // index count 
        int indexCount = count * 6; // 6 indices (3x2) per billboard

        int[] indices = new int[ indexCount ];

        int ind = 0; // writing index
        for ( int i = 0; i < count; i++ ) {
            
            // retrieve the billboard 
            GameObject billBoard = collection.BillboardList[ i ];
            
            // get required billboard components
            MeshFilter filter = billBoard.GetComponent<MeshFilter>();
            
            // scale the billboard slightly to deal with alpha-channel filtering
            Vector3 scaleFactor = billBoard.transform.lossyScale * 1.2f;
            
            // get width & height
            float width = Mathf.Abs( filter.mesh.vertices[ 0 ].x - filter.mesh.vertices[ 1 ].x ) * scaleFactor.x;
            // Relies on vertex 0 bottom left, 1 bottom right and 2 top left. A unit quad at lossy
            // scale 2 gives 1 × 2 × 1.2 = 2.4. A zero size is only logged, and the billboard is
            // still added.
            float height = Mathf.Abs( filter.mesh.vertices[ 2 ].y - filter.mesh.vertices[ 0 ].y ) * scaleFactor.y;
            if ( width == 0 ) {
                Debug.LogError( "Billboard batch manager requires the mesh's " + filter.mesh.name + " vertex 0 assigned as bottom left and vertex 1 assigned as bottom right." );
            }
            if ( height == 0 ) {
                Debug.LogError( "Billboard batch manager requires the mesh's" + filter.mesh.name + "vertex 0assigned as bottom left and vertex 2 assigned as top left." );
            }

            // add vertex data
            Vector3 objectPosition = billBoard.transform.position;

            // All four corners share the object's world position. The corner offsets travel in uv.
            verts[ ind * 4 ] = objectPosition;
            verts[ ind * 4 + 1 ] = objectPosition;
            verts[ ind * 4 + 2 ] = objectPosition;
            verts[ ind * 4 + 3 ] = objectPosition;

            // add color (uv is encoded here for shader processing)

            colors[ ind * 4 ] = new Color( 0, 0, 0, 0 );
            // Red and green mark the corner: vertex 1 top left, 2 top right, 3 bottom right,
            // matching the uv order below.
            colors[ ind * 4 + 1 ] = new Color( 0, 1, 0, 0 );
            colors[ ind * 4 + 2 ] = new Color( 1, 1, 0, 0 );
            colors[ ind * 4 + 3 ] = new Color( 1, 0, 0, 0 );

            // add uvs

            // bottom left
            uvs[ ind * 4 + 0 ] = new Vector2( -width * 0.5f, -height * 0.5f );

            // top left
            uvs[ ind * 4 + 1 ] = new Vector2( -width * 0.5f, height * 0.5f );

            // bottom right
            uvs[ ind * 4 + 3 ] = new Vector2( width * 0.5f, -height * 0.5f );

            // top right
            uvs[ ind * 4 + 2 ] = new Vector2( width * 0.5f, height * 0.5f );

            // translate uv* by the original mesh centre multiplied by the billboard scale
            float normalizeWidth = ( filter.mesh.vertices[ 0 ].x + filter.mesh.vertices[ 1 ].x ) * scaleFactor.x * 0.5f;
            // Shifts the corners by the mesh centre. Vertex x of 0 and 1 at scale 1 gives a centre
            // 0.5 × 1.2 = 0.6.
            float normalizeHeight = ( filter.mesh.vertices[ 2 ].y + filter.mesh.vertices[ 0 ].y ) * scaleFactor.y * 0.5f;
            Vector2 normalizeOffset = new Vector2( normalizeWidth, normalizeHeight );

            uvs[ ind * 4 + 0 ] += normalizeOffset;
            uvs[ ind * 4 + 1 ] += normalizeOffset;
            uvs[ ind * 4 + 2 ] += normalizeOffset;
            uvs[ ind * 4 + 3 ] += normalizeOffset;

            // lightmap uvs

            // get uvs
            Vector2[] meshUV2 = filter.mesh.uv2;
            MeshRenderer meshRenderer = billBoard.GetComponent<MeshRenderer>();

            Vector4 lightmapScaleOffset = meshRenderer.lightmapScaleOffset;

            Vector2 lightmapScale = new Vector2( lightmapScaleOffset.x, lightmapScaleOffset.y );
            Vector2 lightmapOffset = new Vector2( lightmapScaleOffset.z, lightmapScaleOffset.w );

            // Each renderer's lightmap scale and offset are applied here. The mesh needs at least
            // 4 uv2 entries.
            uv2s[ ind * 4 + 0 ] = lightmapOffset + new Vector2( lightmapScale.x * meshUV2[ 0 ].x, lightmapScale.y * meshUV2[ 0 ].y );
            uv2s[ ind * 4 + 1 ] = lightmapOffset + new Vector2( lightmapScale.x * meshUV2[ 1 ].x, lightmapScale.y * meshUV2[ 1 ].y );
            uv2s[ ind * 4 + 2 ] = lightmapOffset + new Vector2( lightmapScale.x * meshUV2[ 2 ].x, lightmapScale.y * meshUV2[ 2 ].y );
            uv2s[ ind * 4 + 3 ] = lightmapOffset + new Vector2( lightmapScale.x * meshUV2[ 3 ].x, lightmapScale.y * meshUV2[ 3 ].y );

            // triangle indices
            indices[ ind * 6 ] = ind * 4;
            // Triangles (0,1,3) and (3,1,2). Changing the order flips the winding and can get the
            // quad culled.
            indices[ ind * 6 + 1 ] = ind * 4 + 1;
            indices[ ind * 6 + 2 ] = ind * 4 + 3;
            indices[ ind * 6 + 3 ] = ind * 4 + 3;
            indices[ ind * 6 + 4 ] = ind * 4 + 1;
            indices[ ind * 6 + 5 ] = ind * 4 + 2;

            ind++;
        }

        // make batch
        mMesh = new Mesh();

        // set data
        mMesh.vertices = verts;
        mMesh.colors = colors;
        mMesh.uv = uvs;
        mMesh.uv2 = uv2s;
        mMesh.normals = normals;
        mMesh.triangles = indices;

        // create billboard batch
        mBillboard = new GameObject( "Batch" );
        // The key includes the layer, so the first billboard's layer holds for all of them.
        mBillboard.layer = collection.BillboardList[ 0 ].layer;
            
        mMeshFilter = mBillboard.AddComponent<MeshFilter>();
        mMeshRenderer = mBillboard.AddComponent<MeshRenderer>();

        mMeshFilter.mesh = mMesh;
            
        // use the first billboard's material
        mMeshRenderer.material = collection.BillboardList[ 0 ].GetComponent<Renderer>().sharedMaterial;
        // Shader.Find gives null when the shader is not included in the build.
        mMeshRenderer.material.shader = Shader.Find( kShaderName );
        mMeshRenderer.material.SetFloat( "_AlphaCutoff", 0.5f );
        
        // The key groups by lightmap index, so the first one holds for all. The scale and offset
        // are identity because uv2 already carries them.
        mMeshRenderer.lightmapIndex = collection.BillboardList[ 0 ].GetComponent<Renderer>().lightmapIndex;
        mMeshRenderer.lightmapScaleOffset = new Vector4( 1, 1, 0, 0 );
        
        // free up some memory 
        collection.BillboardList.Clear();

        // The collection is emptied by now and cannot be batched again.
        return mBillboard;
    }
}

// A manager which takes all the child objects marked as being 'Billboards' and groups them accordingly in order to batch render.

public class BillboardBatchManager : MonoBehaviour {

    private const float kClusterSize = 40;
    private Dictionary<string, BillboardCollection> mCollections = new Dictionary<string, BillboardCollection>();
    private Dictionary<string, CombinedBillboard> mCombined = new Dictionary<string, CombinedBillboard>();

    void Awake() {
        // Groups billboards by material name, lightmap index and layer. Each group becomes one
        // mesh.
        foreach ( Billboard board in GetComponentsInChildren<Billboard>() ) {
            string materialName = board.GetComponent<Renderer>().sharedMaterial.name;
            int lightmap = board.GetComponent<Renderer>().lightmapIndex;
            AddBillboard( materialName, lightmap, board.gameObject );
        }
        float startTime = Time.realtimeSinceStartup;
        CreateBatches();
        float endTime = Time.realtimeSinceStartup;
        Debug.Log( string.Format( "BillboardBatchManager created batches in {0} ms", ( endTime - startTime ) * 1000f ) );
        // erase all the objects
        for ( int i = 0; i < transform.childCount; ++i ) {
            GameObject child = transform.GetChild( i ).gameObject;
            if ( child.name != "Batch" )
                Destroy( child );
        }
        // Removes this component so batching runs once.
        Destroy( this );
    }

    public void AddBillboard( string materialName, int lightmapIndex, GameObject billboard ) {

        // create a unique id for the mesh by material & light-map
        string key = materialName + lightmapIndex.ToString() + "_" + LayerMask.LayerToName( billboard.layer );

        // see if theres a collection with that material name & lightmapindex
        BillboardCollection collection;
        if ( mCollections.TryGetValue( key, out collection ) ) {
            collection.Add( billboard ); // add to the collection

        } else { // if not, create a new collection and add it to the list             
            mCollections.Add( key, new BillboardCollection() );
            // The retry finds the new key, so it recurses only once.
            AddBillboard( materialName, lightmapIndex, billboard ); // retry 
        }
    }

    private void CreateBatches() {
        // Collects between batches to free the large vertex arrays built for each one.
        GC.Collect();
        foreach ( KeyValuePair<string, BillboardCollection> pair in mCollections ) {

            CombinedBillboard combine = new CombinedBillboard();
            GameObject batch = combine.Create( pair.Value );
            if ( batch ) {
                batch.transform.parent = transform;
            }
            GC.Collect();
            // A CombinedBillboard is kept even when its batch was null.
            mCombined.Add( pair.Key, combine );
        }
        mCollections.Clear();
    }
}
