/*
 * Flies a helicopter in a straight line across a target point, either carrying a hanging cargo to
 * drop there or collecting a passenger. BringCargo and ComeToPickUp pick a random path and then
 * fly the first half. Arrival is signalled through EventManager events, whose handlers drop the
 * cargo or run the pickup effect before the second half, after which the helicopter destroys
 * itself. midPoint, startPoint and endPoint are shared by all legs, so GenerateRandomFlyPath must
 * run before any flight.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class GiftHelicopter : MonoBehaviour
{
    public Transform blades;
    public float bladesSpeed = 5.0f;
    public float cableLength = 8.0f;
    public float flySpeed = 5.0f;
    public float flyHeight = 10.0f;
    public float flyDistance = 60.0f;
    public GameObject pickupParticlePrefab;

    protected Vector3 midPoint;
    protected Vector3 startPoint;
    protected Vector3 endPoint;

    private GameObject cargo;
    private GameObject passenger;

    protected void Start()
    {
        if (PlayerPrefs.GetInt(Constants.PrefKeyMusic, 1) == 1)
        {
            GetComponent<AudioSource>().Play();
            // With the defaults, sound plays at full volume up to 10 units away and fades out by
            // 50, matching the height and the remaining path length.
            GetComponent<AudioSource>().minDistance = flyHeight;
            GetComponent<AudioSource>().maxDistance = flyDistance - flyHeight;
        }
    }

    void OnEnable()
    {
        EventManager.StartListening("ArrivedDroppingPoint", OnArrivedDroppingPoint);
        EventManager.StartListening("ArrivedPickupPoint", OnArrivedPickingUp);
        EventManager.StartListening("CompletedPickingUp", OnCompletedPickingUp);
    }

    void OnDisable()
    {
        EventManager.StopListening("ArrivedDroppingPoint", OnArrivedDroppingPoint);
        EventManager.StopListening("ArrivedPickupPoint", OnArrivedPickingUp);
        EventManager.StopListening("CompletedPickingUp", OnCompletedPickingUp);
    }
    
    public void BringCargo(GameObject cargo, Vector3 droppingPos)
    {
        GenerateRandomFlyPath(droppingPos);
        // Order matters: the path must exist before the first leg moves the helicopter, and the
        // cable is built before the cargo is hung below it.
        MakeCableToHangCargo();
        AttachCargo(cargo);
        FlyToDroppingPoint(droppingPos);
    }

    public void ComeToPickUp(GameObject passenger, Vector3 pickUpPos)
    {
        GenerateRandomFlyPath(pickUpPos);
        this.passenger = passenger;
        FlyToPickupPoint(pickUpPos);
    }

    protected void GenerateRandomFlyPath(Vector3 midPointReference)
    {
        // Start and end lie opposite each other on a circle of radius flyDistance/2 around the
        // target at flyHeight, so the path passes straight over it; for example, flyDistance 60
        // and an angle of 0 give start x+30 and end x-30.
        midPoint = new Vector3(midPointReference.x, flyHeight, midPointReference.z);
        var flyRadius = flyDistance / 2;
        var randomAngle = UnityEngine.Random.Range(0, 2 * Mathf.PI);
        startPoint.x = midPoint.x + Mathf.Cos(randomAngle) * flyRadius;
        startPoint.y = flyHeight;
        startPoint.z = midPoint.z + Mathf.Sin(randomAngle) * flyRadius;

        endPoint.x = midPoint.x - Mathf.Cos(randomAngle) * flyRadius;
        endPoint.y = flyHeight;
        endPoint.z = midPoint.z - Mathf.Sin(randomAngle) * flyRadius;        
    }

    private void FlyToDroppingPoint(Vector3 droppingPoint)
    {        
        // Each leg covers half the distance: 60 / 2 / 5 = 6 seconds with the defaults.
        var flyTime = flyDistance / 2 / flySpeed;
        transform.localRotation = Quaternion.LookRotation(midPoint - startPoint);
        transform.localPosition = startPoint;
        transform.DOLocalMove(midPoint, flyTime).OnComplete(() => EventManager.TriggerEvent("ArrivedDroppingPoint"));
    }

    private void FlyToPickupPoint(Vector3 pickupPoint)
    {
        var flyTime = flyDistance / 2 / flySpeed;
        transform.localRotation = Quaternion.LookRotation(midPoint - startPoint);
        transform.localPosition = startPoint;
        transform.DOLocalMove(midPoint, flyTime).OnComplete(() => EventManager.TriggerEvent("ArrivedPickupPoint"));
    }

    void OnArrivedDroppingPoint()
    {
        DropCargo();
        ContinueFlyToEnd();
    }

    private void AttachCargo(GameObject newCargo)
    {
        cargo = newCargo;
        cargo.transform.SetParent(transform);
        cargo.transform.localRotation = Quaternion.identity;
        // Hangs the cargo cableLength below the helicopter's origin, at the cable's lower end,
        // with gravity off while it rides along; the cargo must have a Rigidbody.
        cargo.transform.localPosition = Vector3.zero + new Vector3(0, -cableLength, 0);
        cargo.GetComponent<Rigidbody>().useGravity = false;
    }

    private void MakeCableToHangCargo()
    {
        Material myMaterial = new Material(Shader.Find("Diffuse"));
        myMaterial.color = new Color(1f, 1f, 1f, 1.0f);

        GameObject cable = GameObject.CreatePrimitive(PrimitiveType.Cube);
        // The collider is removed so the cable, a purely visual cube, can't hit anything; as a
        // child it is destroyed together with the helicopter.
        Destroy(cable.GetComponent<Collider>());
        cable.layer = 12;
        cable.transform.SetParent(transform);
        cable.GetComponent<MeshRenderer>().material = myMaterial;
        cable.transform.localScale = new Vector3(0.1f, cableLength, 0.1f);
        // A cube of height cableLength centred at -cableLength/2 spans from the origin down to the
        // cargo.
        cable.transform.localPosition = new Vector3(0, -cableLength/2, 0);
    }

    private void DropCargo()
    {        
        // Reparenting to the helicopter's own parent keeps the cargo in the same container once it
        // is released to fall.
        cargo.transform.SetParent(transform.parent);
        cargo.GetComponent<Rigidbody>().useGravity = true;
    }

    private void ContinueFlyToEnd()
    {
        var flyTime = flyDistance / 2 / flySpeed;
        transform.localRotation = Quaternion.LookRotation(endPoint - midPoint);
        transform.localPosition = midPoint;
        transform.DOLocalMove(endPoint, flyTime).OnComplete(() => Destroy(gameObject));
    }

    void OnArrivedPickingUp()
    {
        PickupCustomer();   
    }

    void PickupCustomer()
    {
        // pickup effect
        Instantiate(pickupParticlePrefab, passenger.transform.position, pickupParticlePrefab.transform.rotation);

        // remove passenger
        Sequence sequence = DOTween.Sequence();
        // The passenger is hidden only after the particle effect's duration has passed, and one
        // more second follows before "CompletedPickingUp" resumes the flight.
        sequence.PrependInterval(pickupParticlePrefab.GetComponent<ParticleSystem>().main.duration);
        sequence.AppendCallback(() => passenger.SetActive(false));
        sequence.AppendInterval(1.0f);
        sequence.AppendCallback(() => EventManager.TriggerEvent("CompletedPickingUp"));        
    }

    void OnCompletedPickingUp()
    {
        ContinueFlyToEnd();
    }

    void Update()
    {
        // rotate blades
        blades.transform.Rotate(new Vector3(0, bladesSpeed * 360, 0) * Time.deltaTime);
    }
}
