/*
 * Keeps the red subNumber text attached to this object's text. Each Update moves it to the max
 * corner of the text's bounds, so it follows the text as that changes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class appendMatch : MonoBehaviour
{
    public TextMeshPro subNumber;

    private void Start()
    {
        gameObject.SetActive(true);
        subNumber.color = new Color(1, 0, 0);
    }

    public void spawn_(TCPChat.MyPacket p)
    {
        Bounds bounds   = gameObject.GetComponent<TextMeshPro>().bounds;
        Vector3 MaxPos  = bounds.max;
    }

    private void Update()
    {
        Bounds bounds   = gameObject.GetComponent<TextMeshPro>().bounds;
        Vector3 MaxPos  = bounds.max;
        subNumber.transform.position = MaxPos;
    }
}
