// Stand-in for the CC_Vintage camera colour effect. It only changes how the picture looks, so
// with nothing drawn it does nothing.
using UnityEngine;

public class CC_Vintage : MonoBehaviour
{
}
