// Stand-in for 2D Toolkit (tk2d): text meshes and sprites that keep their state but draw nothing.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	[SerializeField] private string _text = "";

	public string text { get { return _text; } set { _text = value; } }

	/// <summary>Builds the mesh from the text in tk2d; there is no mesh here.</summary>
	public void Commit() { }
}

[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour
{
	[SerializeField] private tk2dSpriteCollectionData _collection;
	[SerializeField] private int _spriteId;
	[SerializeField] private bool _flipX;
	[SerializeField] private Color _color = Color.white;
	[SerializeField] private Vector3 _scale = Vector3.one;

	public int spriteId { get { return _spriteId; } }
	public tk2dSpriteCollectionData Collection { get { return _collection; } }
	public bool FlipX { get { return _flipX; } set { _flipX = value; } }
	public Color color { get { return _color; } set { _color = value; } }
	public Vector3 scale { get { return _scale; } set { _scale = value; } }

	public void SetSprite(int spriteId)
	{
		_spriteId = spriteId;
	}

	public void SetSprite(tk2dSpriteCollectionData collection, int spriteId)
	{
		_collection = collection;
		_spriteId = spriteId;
	}

	/// <summary>Local bounds of a blank flat 1x1 placeholder sprite centred at zero, times scale.</summary>
	public Bounds GetBounds()
	{
		return new Bounds(Vector3.zero, new Vector3(System.Math.Abs(_scale.x), System.Math.Abs(_scale.y), 0f));
	}
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSpriteCollection : MonoBehaviour
{
	public tk2dSpriteCollectionData spriteCollection;
}

public class tk2dSpriteCollectionData : MonoBehaviour { }
