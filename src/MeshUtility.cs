/*
 * Static mesh helpers that build an anchored unit quad, mirror a mesh along X, measure world-space
 * bounds and merge child meshes into their parent. GetSize builds on GetBounds. CreatePlane, Flip
 * and CombineChildren each finish with Optimize and RecalculateBounds so the new mesh has valid
 * bounds. The anchor enums use -1, 0 and 1 so they can be scaled straight into offsets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MeshUtility {
	public enum VerticalAnchor : short {
		Bottom = -1,
		Center = 0,
		Top = 1
	}

	public enum HorizontalAnchor : short {
		Left = -1,
		Center = 0,
		Right = 1
	}
	
	// Initial set of vertices, uv values, and indices that are used
	// to create the other planes.
	static readonly Vector3[] PLANE_VERTICES = { new Vector3(-.5f, 0, .5f), new Vector3(.5f, 0, .5f), new Vector3(.5f, 0, -.5f), new Vector3(-.5f, 0, -.5f) };
	static readonly Vector2[] PLANE_UV = { new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0), new Vector2(0, 0) };
	/// <summary>
	/// Two triangles, 0-1-3 and 3-1-2, cover the quad, and all normals point up along Y.
	/// </summary>
	static readonly int[] PLANE_INDICES = { 0, 1, 3, 3, 1, 2 };

	/// <summary>
	/// One material instance is assigned as sharedMaterial to every plane made here, so editing it
	/// changes them all.
	/// </summary>
	static readonly Material DEFAULT_MATERIAL = new Material(Shader.Find("Diffuse"));

	public static GameObject CreatePlane(HorizontalAnchor hAnchor, VerticalAnchor vAnchor, bool addCollider) {
		GameObject result = new GameObject("Plane");
		// Example: Left and Bottom give an offset of (-0.5, 0, -0.5). Subtracting it moves the
		// quad to x and z from 0 to 1, so the pivot sits at that corner. Center and Center leave
		// the quad centred on the origin.
		var anchorOffset = new Vector3((short)hAnchor * 0.5f, 0f, (short)vAnchor * 0.5f);

		var filter = result.AddComponent<MeshFilter>();
		var renderer = result.AddComponent<MeshRenderer>();

		var mesh = new Mesh {
			vertices = PLANE_VERTICES.Select(vertex => vertex - anchorOffset).ToArray(),
			uv = PLANE_UV,
			triangles = PLANE_INDICES,
			normals = IEnumerableExtensions.Repeat(Vector3.up, PLANE_VERTICES.Length).ToArray()
		};
		mesh.Optimize();
		mesh.RecalculateBounds();

		filter.sharedMesh = mesh;
		renderer.sharedMaterial = DEFAULT_MATERIAL;

		if (addCollider)
			result.AddComponent<BoxCollider>();
		
		return result;
	}
	
	/// <summary>
	/// Negating x mirrors the mesh, which also flips the triangle winding. Reversing the whole
	/// index list restores it: for example, 0,1,3,3,1,2 becomes 2,1,3,3,1,0.
	/// </summary>
	public static Mesh Flip(this Mesh mesh) {
		var result = new Mesh {
			vertices = mesh.vertices.Select(vertex => new Vector3(-vertex.x, vertex.y, vertex.z)).ToArray(),
			uv = mesh.uv,
			normals = mesh.normals.Select(normal => new Vector3(-normal.x, normal.y, normal.z)).ToArray(),
			triangles = mesh.triangles.Reverse().ToArray()
		};
		result.Optimize();
		result.RecalculateBounds();

		return result;
	}
	
	// <summary>
	// Returns a list of bounds, one for each Transform in transforms.  Tranforms whose
	// gameobject does not contain a MeshFilter or a sharedMesh are skipped.
	// </summary>
	public static IEnumerable<Bounds> GetBounds(IEnumerable<Transform> transforms) {
		foreach (var t in transforms) {
			
			var mf = t.GetComponent<MeshFilter>();
			if (mf == null || mf.sharedMesh == null)
				continue;
			
			// Seeding the bounds with the first vertex and zero size keeps the world origin out of
			// the box, which a default Bounds would include.
			var bounds = new Bounds(t.TransformPoint(mf.sharedMesh.vertices[0]), Vector3.zero);
			foreach (var v in mf.sharedMesh.vertices)
				bounds.Encapsulate(t.TransformPoint(v));
			
			yield return bounds;
		}
	}
	
	public static Vector3 GetSize(this GameObject obj, bool recursive, bool includeInactive) {
		// At least one transform must carry a mesh, since bounds[0] is read without a check.
		var transforms = recursive ? obj.GetComponentsInChildren<Transform>(includeInactive) : obj.transform.AsEnumerable();
		var bounds = GetBounds(transforms).ToArray();
		var accumulatedBounds = bounds[0];
		for (int i = 1; i < bounds.Length; ++i)
			accumulatedBounds.Encapsulate(bounds[i]);
		
		return accumulatedBounds.size;
	}
	
	public static void CombineChildren(GameObject parent, bool ignoreSelf, bool includeInactive) {
		// GetComponentsInChildren also returns the parent's own filter, so ignoreSelf excludes it
		// from the merge.
		IEnumerable<MeshFilter> meshFilters = parent.GetComponentsInChildren<MeshFilter>(includeInactive);
		if (ignoreSelf) {
			var ownMeshFilter = parent.GetComponent<MeshFilter>();
			if (ownMeshFilter != null)
				meshFilters = meshFilters.Except(ownMeshFilter);
		}
		
		// Each source mesh is placed with its localToWorldMatrix, so the merged vertices are in
		// world space.
		var combines = meshFilters.Select(filter => new CombineInstance {
			mesh = filter.sharedMesh,
			transform = filter.transform.localToWorldMatrix
		}).ToArray();
		
		var newMeshFilter = parent.GetComponent<MeshFilter>();
		if (newMeshFilter == null) {
			newMeshFilter = parent.AddComponent<MeshFilter>();
			newMeshFilter.sharedMesh = new Mesh();
		}
		
		var newMeshRenderer = parent.GetComponent<MeshRenderer>();
		if (newMeshRenderer == null)
			newMeshRenderer = parent.AddComponent<MeshRenderer>();
		
		var newMesh = newMeshFilter.sharedMesh;
		// The parent's existing mesh is reused, so it is cleared first to keep old geometry out of
		// the result.
		newMesh.Clear();
		newMesh.CombineMeshes(combines);
		newMesh.Optimize();
		newMesh.RecalculateBounds();
			
		IEnumerable<MeshRenderer> meshRenderers = parent.GetComponentsInChildren<MeshRenderer>(includeInactive);
		if (ignoreSelf) {
			var ownMeshRenderer = parent.GetComponent<MeshRenderer>();
			if (ownMeshRenderer != null)
				meshRenderers = meshRenderers.Except(ownMeshRenderer);
		}
		
		// Single throws InvalidOperationException unless the renderers share exactly one distinct
		// non-null material.
		newMeshRenderer.sharedMaterial = meshRenderers
			.Select(mr => mr.sharedMaterial)
			.Where(material => material != null)
			.Distinct()
			.Single();
			
		// Deactivating the whole hierarchy and then restoring only the parent's own flag leaves
		// the children off, so only the combined mesh is drawn.
		var active = parent.active;
		parent.SetActiveRecursively(false);
		parent.active = active;
	}
}
