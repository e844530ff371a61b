using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Carryble : MonoBehaviour
{
    /// <summary>
    /// Shared across all packages and kept across scene loads. GameMaster.Start resets it to 0, so
    /// the first package in each game gets ID 1.
    /// </summary>
    static public int idgenerator = 0;
    public int ID;
    public TextMeshPro textID;

    // Start is called before the first frame update
    void Start()
    {
        ID = GetNewID();
        textID.text = ID.ToString();
    }

    private static int GetNewID()
    {
        // Increments first, then returns the new value.
        return idgenerator += 1;
    }


    // Update is called once per frame
    void Update()
    {

    }

    public void SetID(int i)
    {
        ID = i;
        textID.text = ID.ToString();
    }
}
