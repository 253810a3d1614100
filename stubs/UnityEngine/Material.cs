// Stand-in for UnityEngine.Material (Unity engine): a placeholder that keeps the shader it was made with.
namespace UnityEngine
{
    public class Material : Object
    {
        public Material(Shader shader)
        {
            this.shader = shader;
            if (shader != null)
            {
                name = shader.name;
            }
        }

        public Shader shader { get; set; }
    }
}
