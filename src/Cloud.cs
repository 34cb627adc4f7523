/*
 * Builds one decorative cloud at Awake from 3 to 5 spheres without colliders, parented to this
 * object. Each sphere gets its own translucent copy of cloudMat and a random scale. The first
 * sphere sits at the object's position, and each later one is placed on the box planes around a
 * randomly chosen earlier sphere, so the puffs grow outward as a cluster.
 */
using System.Collections.Generic;
using UnityEngine;

public class Cloud : MonoBehaviour
{
	public Material cloudMat;

	private Vector3 averageCloudPieceSize;

	private Vector3 averageCloudPieceVariance;

	private void Awake()
	{
		averageCloudPieceSize = new Vector3(1.5f, 0.5f, 1f);
		averageCloudPieceVariance = new Vector3(0.5f, 0.15f, 0.25f);
		ProcedurallyGenerateCloud();
	}

	private void ProcedurallyGenerateCloud()
	{
		// Random.Range with ints excludes the upper bound, so this yields 3, 4 or 5 pieces.
		var numPiecesPerCloud = Random.Range(3, 6);
		List<GameObject> cloudPieces = new List<GameObject>();

		for (int i = 0; i < numPiecesPerCloud; i++) {
			GameObject cloudPiece = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			
			// Removing the collider keeps the puffs out of collisions and triggers.
			Destroy(cloudPiece.GetComponent<SphereCollider>());
			
			cloudPiece.GetComponent<MeshRenderer>().receiveShadows = false;
			cloudPiece.GetComponent<MeshRenderer>().lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
			cloudPiece.GetComponent<MeshRenderer>().reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
			cloudPiece.GetComponent<MeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

			cloudPiece.transform.SetParent(transform);
			
			cloudPiece.layer = LayerMask.NameToLayer("Characters");

			// Each piece gets its own material instance, so its random alpha of 0.25 to 0.4 does
			// not change the shared cloudMat.
			Material newMat = new Material(cloudMat);
			newMat.color = new Color(1f, 1f, 1f, Random.Range(0.25f, 0.4f));
			cloudPiece.GetComponent<MeshRenderer>().material = newMat;

			// Each axis is the average plus or minus the variance; for example, x falls between
			// 1.0 and 2.0 and y between 0.35 and 0.65.
			cloudPiece.transform.localScale = new Vector3(
				Random.Range(averageCloudPieceSize.x - averageCloudPieceVariance.x, averageCloudPieceSize.x + averageCloudPieceVariance.x),
				Random.Range(averageCloudPieceSize.y - averageCloudPieceVariance.y, averageCloudPieceSize.y + averageCloudPieceVariance.y),
				Random.Range(averageCloudPieceSize.z - averageCloudPieceVariance.z, averageCloudPieceSize.z + averageCloudPieceVariance.z)
			);

			Vector3 pos;
			if (cloudPieces.Count == 0) {
				pos = transform.position;
			} else {
				GameObject otherCloudPiece = cloudPieces[Random.Range(0, cloudPieces.Count)];
				pos = MiscUtil.RandomPointOnBoxPlanes(otherCloudPiece.transform.position, otherCloudPiece.transform.localScale);
			}
			cloudPiece.transform.position = pos;

			cloudPieces.Add(cloudPiece);
		}

		cloudPieces.Clear();
	}
}
