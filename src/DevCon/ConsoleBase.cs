/*
 * Empty abstract MonoBehaviour base that console components derive from.
 */
using UnityEngine;
namespace DevCon
{

    public abstract class ConsoleBase : MonoBehaviour
    {

    }
}
