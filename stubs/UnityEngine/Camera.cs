// Stand-in for UnityEngine.Camera (Unity engine): an orthographic camera looking along +z, for screen/world conversions.
namespace UnityEngine
{
    /// <summary>
    /// An orthographic camera centred on its transform's position, unrotated. It shows
    /// 2 * orthographicSize world units from bottom to top and aspect times that across, on the
    /// whole <see cref="Screen"/> (pixel (0,0) is the bottom left). A point's z on screen is its
    /// distance in front of the camera. Nothing is drawn.
    /// </summary>
    public sealed class Camera : Behaviour
    {
        /// <summary>Half the height of the view in world units.</summary>
        public float orthographicSize { get; set; } = 5f;

        /// <summary>Width over height of the screen.</summary>
        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 viewport = WorldToViewport(position);
            return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, viewport.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }

        /// <summary>Viewport (0,0) is the bottom left of the view, (1,1) the top right.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 centre = transform.position;
            return new Vector3(
                centre.x + (position.x - 0.5f) * 2f * orthographicSize * aspect,
                centre.y + (position.y - 0.5f) * 2f * orthographicSize,
                centre.z + position.z);
        }

        private Vector3 WorldToViewport(Vector3 position)
        {
            Vector3 centre = transform.position;
            return new Vector3(
                (position.x - centre.x) / (2f * orthographicSize * aspect) + 0.5f,
                (position.y - centre.y) / (2f * orthographicSize) + 0.5f,
                position.z - centre.z);
        }
    }
}
