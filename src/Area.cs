/*
 * Draws a map area as a rectangle draped over the map, with a background mesh and a flat text
 * label. FillVertexGrid raycasts a 10 by 10 grid of heights and then builds the background mesh
 * from it. GenerateTextMesh lays text glyphs flat and lifts each vertex to the grid height through
 * SampleHeight, so the grid must be filled before the text is built. Awake hooks the PSRect
 * selection and transform events and the font rebuild event, and OnDestroy releases the meshes and
 * the font hook. Outside play mode, StrategyManager settings come from its prefab asset rather
 * than the live instance.
 */
using FullInspector;
using FullInspector.Internal;
using FullSerializer;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[PSSerializable]
public class Area : MapItem
{
    /// <summary>
    /// Chooses which StrategyManager colour set GetColor returns; a value missing from the switch
    /// throws.
    /// </summary>
    public enum AreaType
    {
        Annotation,
        Spawn,
        Bomb
    }

    /// <summary>
    /// FillVertexGrid's centre index 5 and ring distances 0..5 are written for this value of 10.
    /// </summary>
    private const int gridResolution = 10;

    /// <summary>
    /// Offsets of each grid vertex from transform.position in unrotated local x and z, with heights
    /// found by raycasts; read by GenerateBGMesh and SampleHeight.
    /// </summary>
    private Vector3[,] vertexGrid = new Vector3[gridResolution, gridResolution];

    [PSSerialize]
    public AreaType type;

    /// <summary>
    /// When set, every grid height stays at offset 0, so the area is flat at its own y.
    /// </summary>
    public bool doNotSnap;

    /// <summary>
    /// Holds the size and editable flag and raises onSelected and onTransformed; fetched in Awake,
    /// GenerateMeshes and RemoveMeshes.
    /// </summary>
    PSRect rect;

    [PSSerialize]
    [SerializeField, HideInInspector]
    private string text;

    TextGenerator textGenerator;

    public MeshFilter textMeshFilter;
    MeshFilter bgMeshFilter;

    Color _color;

    public StrategyManager.AreaColor GetColor()
    {
        return GetColor(StrategyManager.instance);
    }

    /// <summary>
    /// Takes the manager as a parameter so edit-mode code can pass the prefab's manager instead of
    /// StrategyManager.instance.
    /// </summary>
    public StrategyManager.AreaColor GetColor(StrategyManager strategyManager)
    {
        switch (type)
        {
            case AreaType.Annotation:
                return strategyManager.areaAnnotationColor;
            case AreaType.Spawn:
                return strategyManager.areaSpawnColor;
            case AreaType.Bomb:
                return strategyManager.areaBombColor;
            default:
                throw new System.Exception("Unhandled area type");
        }
    }

    /// <summary>
    /// Stored on the PSRect and serialized through this property, not held by Area itself.
    /// </summary>
    [PSSerialize]
    Vector2 rectSize
    {
        get { return rect.rectSize; }
        set { rect.rectSize = value; }
    }

    /// <summary>
    /// Colours are baked into the mesh vertices, so each set rebuilds the background mesh.
    /// </summary>
    public Color color
    {
        get { return _color; }
        set
        {
            _color = value;
            GenerateBGMesh();
        }
    }

    /// <summary>
    /// Equals 9; dividing a grid index by it maps 0..9 onto 0..1.
    /// </summary>
    float maxGridIndex { get { return gridResolution - 1f; } }


    public bool editable
    {
        get { return rect.editable; }
        set { rect.editable = value; }
    }

    /// <summary>
    /// Setting rebuilds the text mesh, and in edit mode marks the object dirty so the new label is
    /// saved.
    /// </summary>
    [ShowInInspector]
    public string label
    {
        get { return text; }
        set
        {
            text = value;
            GenerateTextMesh();
            if (!Application.isPlaying)
                fiLateBindings.EditorUtility.SetDirty(this);
        }
    }

    /// <summary>
    /// Editor button that folds the transform scale into the rect size, keeps only yaw rotation,
    /// then builds both meshes. A size of (0,0) becomes (1,1); with localScale (4,3,1) it becomes
    /// (4,3), and with (4,1,6) it becomes (4,6).
    /// </summary>
    [InspectorButton]
    internal void GenerateMeshes()
    {
        textGenerator = new TextGenerator();
        bgMeshFilter = GetComponent<MeshFilter>();
        rect = GetComponent<PSRect>();
        Vector2 size = rect.rectSize;
        // Both components must be under 0.01 for the size to fall back to one.
        if (size.x < 0.01f && size.y < 0.01f)
        {
            size = Vector2.one;
        }
        if (Mathf.Approximately(transform.localScale.z, 1f) && !Mathf.Approximately(transform.localScale.y, 1f))
        {
            size.Scale(new Vector2(transform.localScale.x, transform.localScale.y));
        }
        else
        {
            size.Scale(new Vector2(transform.localScale.x, transform.localScale.z));
        }
        rect.rectSize = size;
        // Scale is reset after being folded in, so a second call does not apply it twice.
        transform.localScale = Vector3.one;
        transform.localRotation = Quaternion.Euler(0, transform.localRotation.eulerAngles.y, 0);
        // In edit mode GenerateBGMesh replaces this with the type's normal colour.
        _color = Color.red;
        // textMaterial is static and shared by every Area.
        if (textMaterial == null)
        {
            StrategyManager sm =
                ((GameObject)fiLateBindings.AssetDatabase.LoadAssetAtPath("Assets/App/Strategy/StrategyManager.prefab", 
                typeof(GameObject))).GetComponent<StrategyManager>();
            textMaterial = Instantiate(sm.areaTextMaterial);
        }
        // The grid is filled before the text mesh, because text heights are sampled from it.
        FillVertexGrid();
        GenerateTextMesh();
        fiLateBindings.EditorUtility.SetDirty(this);
        fiLateBindings.EditorUtility.SetDirty(rect);
    }

    /// <summary>
    /// Editor button that clears the text material and destroys both meshes at once.
    /// </summary>
    [InspectorButton]
    internal void RemoveMeshes()
    {
        textGenerator = new TextGenerator();
        bgMeshFilter = GetComponent<MeshFilter>();
        rect = GetComponent<PSRect>();
        textMeshFilter.GetComponent<MeshRenderer>().material = null;
        if (bgMeshFilter.sharedMesh != null)
            DestroyImmediate(bgMeshFilter.sharedMesh);
        bgMeshFilter.mesh = null;
        if (textMeshFilter.sharedMesh != null)
            DestroyImmediate(textMeshFilter.sharedMesh);
        textMeshFilter.mesh = null;
    }

    Font currentFont;
    /// <summary>
    /// Handler for Font.textureRebuilt that reacts only to the font used in the last
    /// GenerateTextMesh. Invalidate forces the generator to repopulate with the new glyph UVs.
    /// </summary>
    private void RebuildForFont(Font f)
    {
        if (f == currentFont)
        {
            textGenerator.Invalidate();
            GenerateTextMesh();
        }
    }

    protected override void Awake()
    {
        Font.textureRebuilt += RebuildForFont;
        textGenerator = new TextGenerator();
        bgMeshFilter = GetComponent<MeshFilter>();
        base.Awake();
        rect = GetComponent<PSRect>();
        rect.onSelected += Rect_onSelected;
        rect.onTransformed += Rect_onTransformed;
        // GetColor reads StrategyManager.instance, so that instance must exist before this Awake
        // runs.
        _color = GetColor().normal;
    }

    /// <summary>
    /// Grid first, then text, because text heights are sampled from the grid.
    /// </summary>
    public void Regenerate()
    {
        FillVertexGrid();
        GenerateTextMesh();
    }

    private void Rect_onSelected()
    {
        StrategyManager.instance.selectedArea = this;
    }

    /// <summary>
    /// Drops the area onto the NavMesh height within 4 units and leaves the position unchanged if
    /// no NavMesh point is found. It then rebuilds both meshes.
    /// </summary>
    private void Rect_onTransformed()
    {
        Vector3 pos = transform.position;
        NavMeshHit hit;
        if (NavMesh.SamplePosition(pos, out hit, 4f, NavMesh.AllAreas))
        {
            pos.y = hit.position.y;
            transform.position = pos;
        }
        FillVertexGrid();
        GenerateTextMesh();
    }

    void OnDestroy()
    {
        // Destroy is deferred to the end of the frame, which is allowed here in play mode.
        if (textMeshFilter.sharedMesh != null)
            Destroy(textMeshFilter.sharedMesh);
        if (bgMeshFilter.sharedMesh != null)
            Destroy(bgMeshFilter.sharedMesh);
        Font.textureRebuilt -= RebuildForFont;
    }

    /// <summary>
    /// Rotates the offset into the area's frame and compares it with half the size on local x and
    /// z, excluding the edges. For size (4,2), a local offset of (1.5,0,0.9) is inside and (2,0,0)
    /// is outside.
    /// </summary>
    public bool IsPointInArea(Vector3 point)
    {
        Vector3 diff = transform.position - point;
        diff = Quaternion.Inverse(transform.rotation) * diff;
        return Mathf.Abs(diff.x) < rectSize.x * .5f && Mathf.Abs(diff.z) < rectSize.y * .5f;
    }

    /// <summary>
    /// Builds a 10 by 10 vertex grid mesh lifted by areaGap, with one vertex colour and UVs from 0
    /// to 1. The 81 cells need 9·9·2·3 = 486 triangle indices.
    /// </summary>
    private void GenerateBGMesh()
    {
        StrategyManager sm;
        if (Application.isPlaying)
        {
            sm = StrategyManager.instance;
        }
        else
        {
            sm = 
                ((GameObject)fiLateBindings.AssetDatabase.LoadAssetAtPath("Assets/App/Strategy/StrategyManager.prefab",
                typeof(GameObject))).GetComponent<StrategyManager>();
            // In edit mode the colour always reverts to the type's normal colour.
            _color = GetColor(sm).normal;
        }
        Vector3[] vertices = new Vector3[gridResolution*gridResolution];
        Color[] colors = new Color[vertices.Length];
        Vector2[] uvs = new Vector2[vertices.Length];
        int[] triangles = new int[(gridResolution - 1) * (gridResolution - 1) * 2 * 3];
        int ri = 0;
        for (int i = 0; i < gridResolution; i++)
        {
            for (int j = 0; j < gridResolution; j++)
            {
                Vector2 uv = new Vector2(i / maxGridIndex, j / maxGridIndex);
                vertices[ri] = vertexGrid[i, j] + Vector3.up * sm.areaGap;
                colors[ri] = color;
                uvs[ri] = uv;
                ri++;
            }
        }
        ri = 0;
        for (int i = 0; i < gridResolution-1; i++)
        {
            for (int j = 0; j < gridResolution-1; j++)
            {
                // Each cell from (i,j) to (i+1,j+1) is split into two triangles that share the
                // (i,j) to (i+1,j+1) diagonal.
                triangles[ri++] = toIndex(i + 1, j);
                triangles[ri++] = toIndex(i, j);
                triangles[ri++] = toIndex(i + 1, j+1);

                triangles[ri++] = toIndex(i + 1, j+1);
                triangles[ri++] = toIndex(i, j);
                triangles[ri++] = toIndex(i, j+1);
            }
        }

        Mesh m = new Mesh();
        m.vertices = vertices;
        m.colors = colors;
        m.uv = uvs;
        m.triangles = triangles;
        m.RecalculateNormals();
        // The old mesh is destroyed before replacement. Destroy is used in play mode and
        // DestroyImmediate in edit mode, where Destroy is not allowed.
        if (bgMeshFilter.sharedMesh != null)
        {
            if (Application.isPlaying)
                Destroy(bgMeshFilter.sharedMesh);
            else
                DestroyImmediate(bgMeshFilter.sharedMesh);
        }
        bgMeshFilter.mesh = m;
    }

    /// <summary>
    /// Row-major index that matches the vertex fill order, with i as the outer loop; (2,3) gives
    /// 23.
    /// </summary>
    int toIndex(int x, int y)
    {
        return x * gridResolution + y;
    }

    /// <summary>
    /// Fills the grid outward from centre vertex (5,5). i and j are distances from the centre and
    /// ii and jj their signs, so px runs 0..10 and 10 is skipped.
    /// </summary>
    void FillVertexGrid()
    {
        Vector3 areaPosition = transform.position;
        for (int i = 0; i < 6; i++)
        {
            for (int j = 0; j < 6; j++)
            {
                for (int ii = -1; ii <= 1; ii += 2)
                {
                    for (int jj = -1; jj <= 1; jj += 2)
                    {
                        int px = i * ii + 5;
                        if (px < 0 || px >= gridResolution)
                            continue;
                        int py = j * jj + 5;
                        if (py < 0 || py >= gridResolution)
                            continue;
                        Vector2 localPosV2 = new Vector2((px - maxGridIndex * .5f) / maxGridIndex,
                            (py - maxGridIndex * .5f) / maxGridIndex);
                        localPosV2.Scale(rect.rectSize);
                        Vector3 localPos = new Vector3(localPosV2.x, 0, localPosV2.y) + areaPosition;
                        if (!doNotSnap)
                        {
                            Vector3 snapLocalPos = transform.localRotation * new Vector3(localPosV2.x, 0, localPosV2.y) + areaPosition;
                            // A non-centre vertex starts its ray at the height of its inward
                            // neighbour, one step closer on each nonzero axis. That neighbour has
                            // a smaller i, or the same i and a smaller j, so the loop order has
                            // already filled it.
                            if (i != 0 || j != 0)
                            {
                                int dx = ii;
                                if (i == 0)
                                    dx = 0;
                                int dy = jj;
                                if (j == 0)
                                    dy = 0;
                                Vector3 ap = vertexGrid[px - dx, py - dy];
                                snapLocalPos.y = ap.y + areaPosition.y;
                            }
                            // The ray starts 1 above the start height and runs 2 down, so it
                            // searches within ±1 of it, on the map layer.
                            RaycastHit[] hits = Physics.RaycastAll(snapLocalPos + Vector3.up, Vector3.down, 2, Layers.Map.layerMask);
                            // Hits are taken farthest, which means lowest, first, and the first
                            // one tagged "Area" sets the height. With no such hit the offset stays
                            // 0.
                            foreach (RaycastHit h in hits.OrderByDescending(a => a.distance))
                            {
                                if (h.transform.tag.Equals("Area"))
                                {
                                    localPos.y = h.point.y;
                                    break;
                                }
                            }
                        }
                        vertexGrid[px, py] = localPos - areaPosition;
                        // The centre is visited once; the break leaves both sign loops.
                        if (i == 0 && j == 0)
                            break;
                    }
                    if (i == 0 && j == 0)
                        break;
                }
            }
        }

        GenerateBGMesh();
    }

    static Material textMaterial;


    void GenerateTextMesh()
    {
        StrategyManager sm;
        if (Application.isPlaying)
        {
            sm = StrategyManager.instance;
        }
        else
        {
            if (textGenerator == null)
            {
                textGenerator = new TextGenerator();
            }
            sm =
                ((GameObject)fiLateBindings.AssetDatabase.LoadAssetAtPath("Assets/App/Strategy/StrategyManager.prefab",
                typeof(GameObject))).GetComponent<StrategyManager>();
        }
        TextGenerationSettings settings = sm.textSettings;
        // Text wraps within the rect size and takes the type's text colour.
        settings.generationExtents = rect.rectSize;
        settings.color = GetColor(sm).text;
        // Remembered so that RebuildForFont can tell whether a rebuilt texture belongs to this
        // label.
        currentFont = settings.font;
        if (!Application.isPlaying)
            textGenerator.Invalidate();
        textGenerator.Populate(text, settings);
        if (textMeshFilter.sharedMesh != null)
        {
            if (Application.isPlaying)
                Destroy(textMeshFilter.sharedMesh);
            else
                DestroyImmediate(textMeshFilter.sharedMesh);
        }
        // Glyph positions are divided by the settings' scaleFactor to undo it, and lifted by
        // areaTextGap.
        textMeshFilter.mesh = TextGenToMesh(textGenerator, 1f/settings.scaleFactor, sm.areaTextGap);
        if (textMaterial == null)
        {
            textMaterial = Instantiate(sm.areaTextMaterial);
        }
        else 
            if (textMaterial.mainTexture != settings.font.material.mainTexture)
        {
            Debug.LogError("The font uses more then one texture!!!");
        }
        textMaterial.mainTexture = settings.font.material.mainTexture;
        textMeshFilter.GetComponent<MeshRenderer>().material = textMaterial;
    }


    /// <summary>
    /// Bilinearly interpolates the grid heights at a mesh-local x,z, mapping -size/2..size/2 onto
    /// 0..9. For size (4,2) and (1,-0.5): (0.75,0.25)·9 gives (6.75,2.25), so cell (6,2) with
    /// weights 0.75 and 0.25.
    /// </summary>
    float SampleHeight(Vector3 position)
    {
        Vector2 pos = new Vector2(position.x, position.z);
        pos.Scale(new Vector2(1f / rect.rectSize.x, 1f / rect.rectSize.y));
        pos += Vector2.one * .5f;
        pos *= maxGridIndex;
        // Clamping to 0..8 keeps x+1 and y+1 inside the grid; points outside the area use the edge
        // values.
        int x = Mathf.Clamp(Mathf.FloorToInt(pos.x), 0, gridResolution - 2);
        int y = Mathf.Clamp(Mathf.FloorToInt(pos.y), 0, gridResolution - 2);
        float xa = Mathf.Clamp01(pos.x - x);
        float ya = Mathf.Clamp01(pos.y - y);
        float interp1 = Mathf.Lerp(vertexGrid[x, y].y, vertexGrid[x + 1, y].y, xa);
        float interp2 = Mathf.Lerp(vertexGrid[x, y + 1].y, vertexGrid[x + 1, y + 1].y, xa);
        return Mathf.Lerp(interp1, interp2, ya);
    }

    /// <summary>
    /// Turns the generator's glyph quads into a mesh lying in the XZ plane, following the area's
    /// surface.
    /// </summary>
    public Mesh TextGenToMesh(TextGenerator generator, float scaleFactor, float gap)
    {
        Mesh m = new Mesh();
        int n = generator.vertexCount;
        IList<UIVertex> verts = generator.verts;
        //m.vertices accepts Vector3[]. Repeatedly accessing the mesh vertices property can result in big allocations, so
        //better to cache them in a local array.
        Vector3[] vertices = new Vector3[n];
        Vector3[] normals = new Vector3[n];
        Color32[] color = new Color32[n];
        Vector2[] uv = new Vector2[n];
        // Each glyph has 4 vertices and 6 indices, so there are n/2·3 indices.
        int[] triangles = new int[n / 2 * 3];

        for (int i = 0; i < n; i++)
        {
            // A 90° turn about X maps (x,y,0) to (x,0,y), laying the text flat.
            Vector3 v = Quaternion.Euler(90, 0, 0) * verts[i].position * scaleFactor;
            v.y = SampleHeight(v) + gap;
            vertices[i] = v;
            color[i] = verts[i].color;
            uv[i] = verts[i].uv0;
            normals[i] = verts[i].normal;
        }
        for (int i = 0; i < triangles.Length; )
        {
            // Every 6 indices move 4 vertices ahead: i=0 gives 0 and i=6 gives 4.
            int startVertex = i / 3 * 2;
            triangles[i++] = startVertex;
            triangles[i++] = startVertex+1;
            triangles[i++] = startVertex+2;
            triangles[i++] = startVertex;
            triangles[i++] = startVertex+2;
            triangles[i++] = startVertex+3;
        }

        m.vertices = vertices;
        m.normals = normals;
        m.colors32 = color;
        m.uv = uv;
        m.triangles = triangles;
        return m;
    }
}
