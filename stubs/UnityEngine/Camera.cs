// Stand-in for UnityEngine (engine core): Camera, projecting between the world and the screen from its transform and projection.
namespace UnityEngine
{
	public enum RenderingPath
	{
		UsePlayerSettings = -1,
		VertexLit = 0,
		Forward = 1,
		DeferredLighting = 2,
		DeferredShading = 3
	}

	public sealed class Camera : Behaviour
	{
		Matrix4x4? customProjection;

		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float orthographicSize = 5f;
		public bool orthographic;
		public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;
		public RenderTexture targetTexture;
		public Color backgroundColor = Color.black;
		public int cullingMask = -1;
		public float depth;

		// The first enabled camera tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (GameObject root in GameObject.roots.ToArray())
					foreach (Camera camera in root.GetComponentsInChildren<Camera>())
						if (camera.enabled && camera.CompareTag("MainCamera"))
							return camera;
				return null;
			}
		}

		public float aspect { get { return pixelWidth / (float)pixelHeight; } }

		/// <summary>
		/// Width and height are always the screen's in this stub, even with a targetTexture set;
		/// Unity gives the target texture's size, scaled by the camera's viewport rect.
		/// </summary>
		public int pixelWidth { get { return Screen.width; } }

		public int pixelHeight { get { return Screen.height; } }

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (customProjection.HasValue)
					return customProjection.Value;
				if (orthographic)
					return Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
				return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
			}
			set { customProjection = value; }
		}

		public void ResetProjectionMatrix()
		{
			customProjection = null;
		}

		// Camera space looks down -z, as in OpenGL.
		public Matrix4x4 worldToCameraMatrix
		{
			get { return Matrix4x4.Scale(new Vector3(1, 1, -1)) * transform.worldToLocalMatrix; }
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 view = worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector3 ndc = projectionMatrix.MultiplyPoint(view);
			return new Vector3((ndc.x + 1) * 0.5f * pixelWidth, (ndc.y + 1) * 0.5f * pixelHeight, -view.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Matrix4x4 p = projectionMatrix;
			Vector4 clipDepth = p * new Vector4(0, 0, -position.z, 1);
			Vector3 ndc = new Vector3(position.x / pixelWidth * 2 - 1, position.y / pixelHeight * 2 - 1, clipDepth.z / clipDepth.w);
			return (p * worldToCameraMatrix).inverse.MultiplyPoint(ndc);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, farClipPlane));
			return new Ray(near, far - near);
		}
	}

	public sealed class RenderTexture : Texture
	{
		public readonly int width, height;

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// Does nothing in this stub; Unity frees the texture's hardware resources here.
		/// </summary>
		public void Release()
		{
		}
	}
}
