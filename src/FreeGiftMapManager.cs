using UnityEngine;

public class FreeGiftMapManager : MonoBehaviour
{
    //Public
    public GameObject rewardPlane;      // drags here Reward Plane
    public GameObject giftBox;          // drags here Gift Box
    [HideInInspector] public Transform mapHolder;

    public void NewMap(int giftValue)
    {
        //Holder
        mapHolder = new GameObject("FreeGiftMap").transform;
        mapHolder.position = new Vector3(0f, 0f, -200f);

        //Spawn ground
        SpawnGround();

        //Gift
        GameObject gift = Instantiate(this.giftBox);
        gift.GetComponent<GiftBox>().numRewardedCoins = giftValue;

        //Reward plane
        GameObject rewardPlane = Instantiate(this.rewardPlane);

        //Bring holder
        rewardPlane.transform.SetParent(mapHolder);

        //Set the flying path for the plane
        rewardPlane.GetComponent<GiftHelicopter>().BringCargo(gift, Vector3.zero);
    }

    #region Destroy Map
    public void DestroyMap()
    {
        if (mapHolder != null)
        {
            Destroy(mapHolder.gameObject);
        }
    }
    #endregion

    /* gameobject styles starter*/
    #region Spawn Ground
    void SpawnGround()
    {
        GameObject go = GameObject.CreatePrimitive(PrimitiveType.Plane);
        go.layer = 12; //assign Ground
        go.name = "Ground";
        go.transform.SetParent(mapHolder);

        go.GetComponent<Renderer>().material.color = new Color(115f/255f, 169f/255f , 252f / 255f, 255f);
        go.GetComponent<Renderer>().material.shader = Shader.Find("Diffuse");
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = new Vector3(100f, 1f, 100f);
    }
    #endregion

    /* gameobject styles ends*/
}
