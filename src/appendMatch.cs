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
        Bounds b        = gameObject.GetComponent<TextMeshPro>().bounds;
        Vector3 MaxPos  = b.max;
    }

    private void Update()
    {
        Bounds b        = gameObject.GetComponent<TextMeshPro>().bounds;
        Vector3 MaxPos  = b.max;
        subNumber.transform.position = MaxPos;
    }
}
