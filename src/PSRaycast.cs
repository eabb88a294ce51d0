/*
 * Maps a raycast hit on a mesh to the submesh it struck, and from there to the renderer material
 * with the same index. Both lookups read the mesh from the hit collider's MeshFilter. They return
 * -1 or null when there is no mesh or the hit carries no triangle index.
 */
using UnityEngine;

public static class PSRaycast
{
    public static int GetMaterialIndexFromHit(RaycastHit hit)
    {
        var mesh = GetMesh(hit.collider.gameObject);
        if (mesh && hit.triangleIndex >= 0)
        {
            // Extract local space vertices of the triangle we hit
            int[] hitTris = { mesh.triangles[hit.triangleIndex * 3], mesh.triangles[hit.triangleIndex * 3 + 1], mesh.triangles[hit.triangleIndex * 3 + 2] };
            // Finds the first submesh that holds the same three vertex indices in the same order.
            // For example, triangleIndex 4 reads triangles[12..14], and the submesh containing
            // that triple gives its index i.
            for (int i = 0; i < mesh.subMeshCount; i++)
            {
                int[] tris = mesh.GetTriangles(i);
                for (int j = 0; j < tris.Length; j += 3)
                {
                    if (tris[j] == hitTris[0] && tris[j + 1] == hitTris[1] && tris[j + 2] == hitTris[2])
                    {
                        return i;
                    }
                }
            }

        }
        return -1;
    }

    public static Material GetMaterialFromHit(RaycastHit hit)
    {
        var mesh = GetMesh(hit.collider.gameObject);
        if (mesh && hit.triangleIndex >= 0)
        {
            // Extract local space vertices of the triangle we hit
            int[] hitTris = { mesh.triangles[hit.triangleIndex * 3], mesh.triangles[hit.triangleIndex * 3 + 1], mesh.triangles[hit.triangleIndex * 3 + 2] };
            for (int i = 0; i < mesh.subMeshCount; i++)
            {
                int[] tris = mesh.GetTriangles(i);
                for (int j = 0; j < tris.Length; j += 3)
                {
                    if (tris[j] == hitTris[0] && tris[j + 1] == hitTris[1] && tris[j + 2] == hitTris[2])
                    {
                        // The submesh index i is used as the material slot index on the collider's
                        // Renderer.
                        return hit.collider.GetComponent<Renderer>().materials[i];
                    }
                }
            }

        }
        return null;
    }

    private static Mesh GetMesh(GameObject go)
    {
        if (go)
        { 
            var filter = go.GetComponent<MeshFilter>();
            if (filter)
            {
                var mesh = filter.sharedMesh;
                // Falls back to the instance mesh when no shared mesh is assigned.
                if (!mesh)
                {
                    mesh = filter.mesh;
                }

                if (mesh)
                {
                    return mesh;
                }
            }
        }

        return null;
    }

}
