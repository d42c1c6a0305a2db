/*
 * Builds a track along a chain of waypoint children and reports where an element sits at a given
 * distance along it. DefineRoute reads the waypoints sorted by name and samples a Catmull-Rom
 * spline through them in the xy plane. BuildPath, BuildTrack and BuildChannel then run in that
 * order over shared sample arrays. The path step fills lengths, points and high/low flags, the
 * track step splits these into runs at two depths for ObtainPosition, and the channel step turns
 * them into channel and border meshes plus the start and hole objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class KNSplineInterpolator : MonoBehaviour {

	/// <summary>
	/// Tension of the curve; for any value the curve still passes through each waypoint.
	/// </summary>
	public float tau = 0.5f;

	/// <summary>
	/// Target spacing of samples: a 1.3 gap between waypoints with 0.5 gives 2 slices and so 3
	/// pieces.
	/// </summary>
	public float betweenNodeDelta = 0.5f;
	/// <summary>
	/// Number of pieces each high run borrows from the neighbouring low runs in BuildTrack.
	/// </summary>
	public int stepSize = 2;

	[System.NonSerialized]
	public float fullLength;

	public GameObject route;

	public GameObject startPrefab;
	public GameObject endHolePrefab;

	public float channelWidth = 1.1f;
	public float borderWidth = 0.5f;
	
	public float holeOffset = 1.5f;

	/// <summary>
	/// Track depths for high and low points; deltaTrigger decides which depth a waypoint gets.
	/// </summary>
	public float highPosition = 10.0f;
	public float lowPosition = 11.0f;
	public float deltaTrigger = 0.5f;

	public Material channelMaterial;
	public Material backgroundMaterial;
	public float backgroundPosition = 15.0f;

	[System.NonSerialized]
	public KNElementStatus elementStatus; 


	private int numSegments;
	/// <summary>
	/// Total length of each run. lengths[s] and points[s] hold each piece and its endpoints, so
	/// points[s] always has one more entry than lengths[s].
	/// </summary>
	private float[] segmentLengths;
	private float[][] lengths;
	private Vector3[][] points;
 
	/// <summary>
	/// Parent of every object built for the current route, so DefineRoute can destroy them all at
	/// once.
	/// </summary>
	private GameObject tmpObjects;
	private Vector3 channelDrop;
	private float channelMidPointsPosition;
	private float channelHalfWidth;
	private float borderPos;

	private Camera mainCamera;



	/// <summary>
	/// With channelWidth 1.1 and borderWidth 0.5, this gives a half width of 0.55, inner points at
	/// 0.275, a drop of 0.476 along z and a borderPos of 1.05. mainCamera must be set before
	/// PutBackground reads it.
	/// </summary>
	void Awake() {
		channelHalfWidth = channelWidth / 2.0f;
		channelMidPointsPosition = channelWidth / 4.0f;
		channelDrop = Vector3.forward * (channelMidPointsPosition * Mathf.Sqrt(3));
		borderPos = channelHalfWidth + borderWidth;
		mainCamera = Camera.main;
		PutBackground();
	}

	// Use this for initialization
	void Start () {
	
	}

	/// <summary>
	/// Returns Vector3.zero outside the track, so callers must read elementStatus. Inside, it skips
	/// whole runs, then whole pieces, and interpolates within the piece that holds the remainder.
	/// For example, runs of length 3 and 2 with distance 4 leave 1 in run 1; with pieces 0.5, 0.5
	/// and 1 the remainder reaches 0, and the start of the third piece is returned.
	/// </summary>
	public Vector3 ObtainPosition(float distance) {
		if (distance < 0) {
			elementStatus = KNElementStatus.BeforeStart;
			return Vector3.zero;
		}
		else if (distance > fullLength || lengths == null) {
			elementStatus = KNElementStatus.AfterEnd;
			return Vector3.zero;
		}

		elementStatus = KNElementStatus.OnChannel;
		float rest = distance;
		int segment;
		for (segment = 0; segment < numSegments; segment++) {
			float segLength = segmentLengths[segment];
			if (rest <= segLength) {
				break;
			}
			rest -= segLength;
		}

		float[] segLengths = lengths[segment];
		int pieceCount = segLengths.Length;
		for (int p = 0; p < pieceCount; p++) {
			if (rest == 0) {
				return points[segment][p];
			}
			else {
				float len = segLengths[p];
				if (rest < len) {
					return Vector3.Lerp(points[segment][p], points[segment][p+1], rest / len);
				}
				rest -= len;
			}
		}
		// Reached when the remainder equals the run's full length, so the run's last point is
		// returned.
		return points[segment][pieceCount];
	}
 
	/// <summary>
	/// Destroys the previous channel objects and their meshes before rebuilding; with fewer than
	/// two waypoints the route is cleared and positions all report AfterEnd from distance 0 on.
	/// </summary>
	public void DefineRoute(GameObject root) {
		route = root;

		if (tmpObjects != null) {
			foreach (MeshFilter filter in tmpObjects.GetComponentsInChildren<MeshFilter>()) {
				Destroy(filter.mesh);
			}
			Destroy(tmpObjects);
		}
		// Created even for an empty route, so the next call has something to clear.
		tmpObjects = new GameObject("TmpObjects");
		tmpObjects.transform.parent = transform;

		Transform[] ways = GetTransforms();
		if (ways == null || ways.Length < 2) {
			fullLength = 0.0f;
			lengths = null;
			return;
		}

		// With slices 2 and 3, numPoints is 1 + 3 + 4 = 8. That gives 8 lengths and flags (7
		// spline pieces plus the hole piece) and 9 points, the last being the hole point.
		int wayCount = ways.Length - 1;
		int[] slices = ObtainSlices(ways);
		int numPoints = 1;
		for (int i = 0; i < wayCount; i++) {
			numPoints += slices[i] + 1;
		}
		float[] tmpLengths = new float[numPoints];
		Vector3[] tmpPoints = new Vector3[numPoints + 1];
		bool[] highFlags = new bool[numPoints];

		// Order matters: BuildPath sets numSegments and fullLength, which the next two read.
		BuildPath(ways, slices, tmpLengths, tmpPoints, highFlags);
		BuildTrack(numPoints, tmpLengths, tmpPoints, highFlags);
		BuildChannel(numPoints, tmpLengths, tmpPoints, highFlags);
	}

	/// <summary>
	/// A waypoint counts as high when its z is below the first waypoint's z plus deltaTrigger.
	/// numSegments counts runs of equal flags, and the trailing high hole piece adds one more run
	/// when the route ends low.
	/// </summary>
	void BuildPath(Transform[] path, int[] slices, float[] tmpLengths, Vector3[] tmpPoints, bool[] highFlags) {
		int wayCount = path.Length - 1;
		fullLength = 0.0f;
		int index = 0;
		numSegments = 1;
		bool lastWayHigh = true;
		float trigger = path[0].position.z + deltaTrigger;

		for (int i = 0; i < wayCount; i++) {
			//Is high?
			bool high = path[i].position.z < trigger;
			if (high != lastWayHigh) {
				numSegments++;
				lastWayHigh = high;
			}

			//Add point
			Vector3 prev = Projected(path[i].position);
			// At t = 1 CatmullRom returns its end node, so after the first waypoint this rewrites
			// a point that is already stored.
			tmpPoints[index] = prev;

			// Inside the loop nowf is always i + 1. prevId and nowff repeat the first and last
			// waypoint as the outer control points at the ends.
			int prevId = i == 0 ? 0 : i - 1;
			int now = i;
			int nowf = i == wayCount ? wayCount : i + 1;
			int nowff = nowf == wayCount ? wayCount : nowf + 1;
			int stepCount = slices[i] + 1;
			
			Vector3 prevSpline = Projected(path[prevId].position);
			Vector3 nowSpline = Projected(path[now].position);
			Vector3 nowfSpline = Projected(path[nowf].position);
			Vector3 nowffSpline = Projected(path[nowff].position);

			//Add all intermediate points
			for (int step = 1; step <= stepCount; step++) {
				Vector3 next = CatmullRom(prevSpline, nowSpline, nowfSpline, nowffSpline, step, stepCount);

				// Lengths are measured on the z = 0 projection, so a waypoint's depth affects only
				// its high flag, never the distance.
				float currLen = Vector3.Distance(prev, next);
				tmpLengths[index] = currLen;
				highFlags[index] = high;
				index++;

				tmpPoints[index] = next;
				fullLength += currLen;

				//move forward
				prev = next;
			}
			Debug.Log("Current: " + i + ", pos: " + index);
		}

		if (!lastWayHigh) {
			numSegments++;
		}

		//Add last border 
		tmpLengths[index] = holeOffset;
		highFlags[index] = true;
		index++;
		//Calculate hole position
		Vector3 last = tmpPoints[index - 2];
		Vector3 end = tmpPoints[index - 1];
		Vector3 tangent = end - last;
		Vector3 tangentNorm = tangent.normalized;
		// Extends the final spline tangent by holeOffset at highPosition depth; PlaceEndHole
		// computes the same point for the prefab.
		tmpPoints[index] = new Vector3(end.x, end.y, highPosition) + tangentNorm * holeOffset;
		fullLength += holeOffset;
	}		

	/// <summary>
	/// Each high run reaches stepSize pieces further, and each low run stops stepSize pieces short.
	/// With stepSize 2 and flags HHLLLLLLH, run 0 takes pieces 0-3, run 1 takes 4-5, and run 2
	/// takes 6-8, with its end clamped to numPoints.
	/// </summary>
	void BuildTrack(int numPoints, float[] tmpLengths, Vector3[] tmpPoints, bool[] highFlags) {
		segmentLengths = new float[numSegments];
		lengths = new float[numSegments][];
		points = new Vector3[numSegments][];
		int pointIndex = 0;
		int flagIndex = 0;
		for (int segment = 0; segment < numSegments; segment++) {
			int size = SegmentSize(highFlags, flagIndex);
			int nextPoint = flagIndex + size;
			bool high = highFlags[flagIndex];
			if (high) {
				nextPoint += stepSize;
				if (nextPoint > numPoints) {
					nextPoint = numPoints;
				}
			}
			else {
				nextPoint -= stepSize;
			}
			int locNumPoints = nextPoint - pointIndex;
			points[segment] = new Vector3[locNumPoints + 1];
			lengths[segment] = new float[locNumPoints];
			for (int p = 0; p < locNumPoints; p++) {
				float len = tmpLengths[pointIndex + p];
				lengths[segment][p] = len;
				segmentLengths[segment] += len;
				points[segment][p] = Placed(tmpPoints[pointIndex + p], high);
			}
			// A run's last point repeats the next run's first position, but at this run's depth.
			points[segment][locNumPoints] = Placed(tmpPoints[pointIndex + locNumPoints], high);
			// pointIndex follows the shifted bounds and flagIndex follows the raw flags.
			pointIndex = nextPoint;
			flagIndex += size;
		}		
	}		

	/// <summary>
	/// Meshes follow the raw flags, without the stepSize shift. Each piece gets a four-vertex cross
	/// section, and each run gets one extra closing section at its own depth, giving numPoints - 1
	/// + numSegments sections. The hole piece is left out by ending the last run one early.
	/// </summary>
	void BuildChannel(int numPoints, float[] tmpLengths, Vector3[] tmpPoints, bool[] highFlags) {
		int totalPoints = numPoints - 1 + numSegments;

		Vector3[] channelVertices = new Vector3[totalPoints * 4];
		Vector2[] channelUV = new Vector2[totalPoints * 4];
		Vector3[] channelNormals = new Vector3[totalPoints * 4];
		// Each piece gets six channel triangles: three quads joining vertices 0-1, 1-2 and 2-3 to
		// the next section's 4-7.
		int numTris = (numPoints - 1) * 3;
		int[] channelTriangles = new int[numTris * 2 * 3];

		Vector3[] borderVertices = new Vector3[totalPoints * 4];
		Vector2[] borderUV = new Vector2[totalPoints * 4];
		Vector3[] borderNormals = new Vector3[totalPoints * 4];
		// The border uses only the two outer quads, leftBorder to leftMost and rightMost to
		// rightBorder.
		numTris = (numPoints - 1) * 2;
		int[] borderTriangles = new int[numTris * 2 * 3];

		int channelTrisIdx = 0;
		int borderTrisIdx = 0;

		int pointIndex = 0;
		int flagIndex = 0;
		float distance = 0;
		for (int segment = 0; segment < numSegments; segment++) {
			int size = SegmentSize(highFlags, flagIndex);
			bool high = highFlags[flagIndex];

			int nextPoint = flagIndex + size;
			if (segment == (numSegments - 1)) {
				nextPoint--;
			}
			for (int p = flagIndex; p < nextPoint; p++) {
				AddPointToChannel(pointIndex, Placed(tmpPoints[p], high), tmpPoints[p+1] - tmpPoints[p], distance, 
					channelVertices, channelUV, channelNormals, borderVertices, borderUV, borderNormals);

				// For a run's last piece, chi + 4 to chi + 7 form the closing section added after
				// the loop, so separate runs share no triangles.
				int chi = pointIndex * 4;

				channelTriangles[channelTrisIdx++] = chi + 0;
				channelTriangles[channelTrisIdx++] = chi + 5;
				channelTriangles[channelTrisIdx++] = chi + 4;

				channelTriangles[channelTrisIdx++] = chi + 0;
				channelTriangles[channelTrisIdx++] = chi + 1;
				channelTriangles[channelTrisIdx++] = chi + 5;

				channelTriangles[channelTrisIdx++] = chi + 1;
				channelTriangles[channelTrisIdx++] = chi + 6;
				channelTriangles[channelTrisIdx++] = chi + 5;

				channelTriangles[channelTrisIdx++] = chi + 1;
				channelTriangles[channelTrisIdx++] = chi + 2;
				channelTriangles[channelTrisIdx++] = chi + 6;

				channelTriangles[channelTrisIdx++] = chi + 2;
				channelTriangles[channelTrisIdx++] = chi + 7;
				channelTriangles[channelTrisIdx++] = chi + 6;

				channelTriangles[channelTrisIdx++] = chi + 2;
				channelTriangles[channelTrisIdx++] = chi + 3;
				channelTriangles[channelTrisIdx++] = chi + 7;

				
				borderTriangles[borderTrisIdx++] = chi + 0;
				borderTriangles[borderTrisIdx++] = chi + 5;
				borderTriangles[borderTrisIdx++] = chi + 4;

				borderTriangles[borderTrisIdx++] = chi + 0;
				borderTriangles[borderTrisIdx++] = chi + 1;
				borderTriangles[borderTrisIdx++] = chi + 5;

				borderTriangles[borderTrisIdx++] = chi + 2;
				borderTriangles[borderTrisIdx++] = chi + 7;
				borderTriangles[borderTrisIdx++] = chi + 6;

				borderTriangles[borderTrisIdx++] = chi + 2;
				borderTriangles[borderTrisIdx++] = chi + 3;
				borderTriangles[borderTrisIdx++] = chi + 7;

				pointIndex++;
				distance += tmpLengths[p];
			}
			// The closing section's tangent uses tmpPoints[nextPoint + 1], which for the last run
			// is the hole point.
			AddPointToChannel(pointIndex, Placed(tmpPoints[nextPoint], high), tmpPoints[nextPoint+1] - tmpPoints[nextPoint], distance, 
				channelVertices, channelUV, channelNormals, borderVertices, borderUV, borderNormals);
			pointIndex++;

			flagIndex = nextPoint;
		}

		//Channel GO
		GameObject obj = new GameObject("Channel");
		obj.transform.parent = tmpObjects.transform;
		MeshFilter filter = obj.AddComponent<MeshFilter>();
		MeshRenderer mr = obj.AddComponent<MeshRenderer>();
		mr.material = channelMaterial;
		mr.castShadows = false;
		mr.receiveShadows = false;
		
		//Draw mesh
		Mesh mesh = filter.mesh;
		mesh.vertices = channelVertices;
		mesh.normals = channelNormals;
		mesh.uv = channelUV;
		mesh.triangles = channelTriangles;

		//Border GO
		GameObject objBorder = new GameObject("Border");
		objBorder.transform.parent = tmpObjects.transform;
		MeshFilter filterB = objBorder.AddComponent<MeshFilter>();
		MeshRenderer mrB = objBorder.AddComponent<MeshRenderer>();
		mrB.material = backgroundMaterial;
		mrB.castShadows = false;
		mrB.receiveShadows = false;
		
		//Draw mesh
		Mesh meshB = filterB.mesh;
		meshB.vertices = borderVertices;
		meshB.normals = borderNormals;
		meshB.uv = borderUV;
		meshB.triangles = borderTriangles;

		PlaceStart(tmpPoints);
		PlaceEndHole(tmpPoints);
	}

	/// <summary>
	/// Places the start prefab at the first sample at highPosition depth, turned so its up axis
	/// follows the first piece.
	/// </summary>
	void PlaceStart(Vector3[] tmpPoints) {
		Vector3 first = tmpPoints[0];
		Vector3 final = tmpPoints[1];
		Vector3 tangent = final - first;
		Vector3 tangentNorm = tangent.normalized;
		Quaternion quat = new Quaternion();
		quat.SetFromToRotation(Vector3.up, tangentNorm);

		Vector3 adjPos = new Vector3(first.x, first.y, highPosition);

        GameObject obj = (GameObject) Instantiate(startPrefab, adjPos, quat);
		obj.transform.parent = tmpObjects.transform;
	}

	void PlaceEndHole(Vector3[] tmpPoints) {
		int length = tmpPoints.Length;
		// tmpPoints ends with the hole point, so the two entries before it are the last two spline
		// samples.
		Vector3 pre = tmpPoints[length - 3];
		Vector3 end = tmpPoints[length - 2];
		Vector3 tangent = end - pre;
		Vector3 tangentNorm = tangent.normalized;

		Vector3 adjPos = new Vector3(end.x, end.y, highPosition) + tangentNorm * holeOffset;
		Quaternion quat = new Quaternion();
		quat.SetFromToRotation(Vector3.up, tangentNorm);

        GameObject obj = (GameObject) Instantiate(endHolePrefab, adjPos, quat);
		obj.transform.parent = tmpObjects.transform;
	}

	/// <summary>
	/// Writes cross section pointNumber into slots pointNumber*4 to +3. The channel vertices lie
	/// flat; middle and otherMiddle only bend the normals, which all lean toward the centre line.
	/// The outer normals lie in the surface. With width 1.1, each inner normal is perp*0.275
	/// combined with -z*0.476, tilting it about 60 degrees off the surface.
	/// </summary>
	void AddPointToChannel(int pointNumber, Vector3 point
						, Vector3 tangent, float distance
						, Vector3[] channelVertices, Vector2[] channelUV, Vector3[] channelNormals
						, Vector3[] borderVertices, Vector2[] borderUV, Vector3[] borderNormals) {
		
		Vector3 perp = new Vector3(-tangent.y, tangent.x, 0).normalized;

		Vector3 leftBorder = point - perp * borderPos;
		Vector3 leftMost = point - perp * channelHalfWidth;
		Vector3 left = point - perp * channelMidPointsPosition;
		Vector3 middle = left + channelDrop;
		Vector3 right = point + perp * channelMidPointsPosition;
		Vector3 otherMiddle = right + channelDrop;
		Vector3 rightMost = point + perp * channelHalfWidth;
		Vector3 rightBorder = point + perp * borderPos;




		//Channel mesh
		channelVertices[pointNumber * 4 + 0] = leftMost;
		channelVertices[pointNumber * 4 + 1] = left;
		channelVertices[pointNumber * 4 + 2] = right;
		channelVertices[pointNumber * 4 + 3] = rightMost;

		channelUV[pointNumber * 4 + 0] = new Vector2(distance, 0);
		channelUV[pointNumber * 4 + 1] = new Vector2(distance, 0.33333333f);
		channelUV[pointNumber * 4 + 2] = new Vector2(distance, 0.66666667f);
		channelUV[pointNumber * 4 + 3] = new Vector2(distance, 1);

		channelNormals[pointNumber * 4 + 0] = (point - leftMost).normalized;
		channelNormals[pointNumber * 4 + 1] = (point - middle).normalized;
		channelNormals[pointNumber * 4 + 2] = (point - otherMiddle).normalized;
		channelNormals[pointNumber * 4 + 3] = (point - rightMost).normalized;




		//Border mesh

		borderVertices[pointNumber * 4 + 0] = leftBorder;
		borderVertices[pointNumber * 4 + 1] = leftMost;
		borderVertices[pointNumber * 4 + 2] = rightMost;
		borderVertices[pointNumber * 4 + 3] = rightBorder;

		// Viewport coordinates match the 0 to 1 UVs that the background quad spans across the
		// screen.
		borderUV[pointNumber * 4 + 0] = mainCamera.WorldToViewportPoint(leftBorder);
		borderUV[pointNumber * 4 + 1] = mainCamera.WorldToViewportPoint(leftMost);
		borderUV[pointNumber * 4 + 2] = mainCamera.WorldToViewportPoint(rightMost);
		borderUV[pointNumber * 4 + 3] = mainCamera.WorldToViewportPoint(rightBorder);

		borderNormals[pointNumber * 4 + 0] = -Vector3.forward;
		borderNormals[pointNumber * 4 + 1] = -Vector3.forward;
		borderNormals[pointNumber * 4 + 2] = -Vector3.forward;
		borderNormals[pointNumber * 4 + 3] = -Vector3.forward;
	}

	/// <summary>
	/// Editor preview: draws a sphere at each waypoint and a line through the spline samples, using
	/// real positions rather than flattened ones.
	/// </summary>
	void OnDrawGizmos() {
		Transform[] ways = GetTransforms();
		if (ways == null || ways.Length < 2) {
			return;
		}
		
		for(int i = 0; i < ways.Length; i++) {
			Gizmos.DrawWireSphere(ways[i].position, 0.5f);
		}
 
		int[] slices = ObtainSlices(ways);
		IEnumerator<Vector3> iterator = EnumerableCatmullRom(ways, slices).GetEnumerator();
		iterator.MoveNext();
		Vector3 previous = iterator.Current;
		while (iterator.MoveNext()) {
			Vector3 next = iterator.Current;
			Gizmos.DrawLine(previous, next);
			previous = next;
		}
	}
 
	/// <summary>
	/// Cardinal spline with tension tau, where t = elapsedTime / duration. It returns start at t =
	/// 0 and end at t = 1.
	/// </summary>
	Vector3 CatmullRom(Vector3 previous, Vector3 start, Vector3 end, Vector3 next, float elapsedTime, float duration) {
		// Compute the t value.
		float t = elapsedTime / duration;
		
		// Squared and cubed values.
		float t2 = t * t;
		float t3 = t2 * t;
		
		// Basic matrix (also called Hermite interpolation matrix).
		return previous * (-tau * t3 + 2 * tau * t2 - tau * t) +
			   start * ((2 - tau) * t3 + (tau - 3) * t2 + 1) +
			   end * ((tau - 2) * t3 + (3 - 2 * tau) * t2 + tau * t) +
			   next * (tau * t3 - tau * t2);
	}

	Transform[] GetTransforms() {
		if (route == null) {
			return null;
		}
		// The list includes the route itself and deeper descendants, so the root is removed. Names
		// compare as text, so "P10" sorts before "P2".
		List<Transform> points = new List<Transform>(route.GetComponentsInChildren<Transform>());
		points.Remove(route.transform);
		points.Sort(delegate(Transform a, Transform b) { return a.name.CompareTo(b.name); });
		return points.ToArray();
	}

	IEnumerable<Vector3> EnumerableCatmullRom(Transform[] nodes, int[] slices) {
		if (nodes.Length >= 2) {
			yield return nodes[0].position;
			int last = nodes.Length - 1;
			for(int current = 0; current < last; current++) {
				int previous = current == 0 ? 0 : current - 1;
				int start = current;
				int end = current == last ? last : current + 1;
				int next = end == last ? last : end + 1;
				int stepCount = slices[current] + 1;
				for(int step = 1; step <= stepCount; step++) {
					yield return CatmullRom(nodes[previous].position, nodes[start].position, nodes[end].position, nodes[next].position, step, stepCount);
				}
			}
		}
	}

	int[] ObtainSlices(Transform[] nodes) {
		int nodesLen = nodes.Length - 1;
		int[] slices = new int[nodesLen];
		for (int n = 0; n < nodesLen; n++) {
			float dist = Vector3.Distance(nodes[n].position, nodes[n+1].position);
			// The 3D distance is divided and rounded down, so a gap shorter than betweenNodeDelta
			// gets 0 slices and still one piece.
			slices[n] = (int) (dist / betweenNodeDelta);
		}
		return slices;
	}



	Vector3 Projected(Vector3 pos) {
		return new Vector3(pos.x, pos.y, 0);
	}

	Vector3 Placed(Vector3 pos, bool isHigh) {
		return new Vector3(pos.x, pos.y, isHigh ? highPosition : lowPosition);
	}

	/// <summary>
	/// Counts the run of equal flags starting at startPos; the result is at least 1.
	/// </summary>
	int SegmentSize(bool[] highFlags, int startPos) {
		int wayCount = highFlags.Length;
		bool high = highFlags[startPos];
		int result = 0;
		for (int i = startPos; i < wayCount; i++) {
			if (highFlags[i] == high) {
				result++;
				continue;
			}
			break;
		}
		return result;
	}

	void PutBackground() {
		GameObject obj = new GameObject("Background");
		obj.transform.parent = transform;
		MeshFilter filter = obj.AddComponent<MeshFilter>();
		MeshRenderer mr = obj.AddComponent<MeshRenderer>();
		mr.material = backgroundMaterial;
		mr.castShadows = false;
		mr.receiveShadows = false;
		
		//Draw mesh
		Mesh mesh = filter.mesh;
		// The camera distance is the target world depth minus the camera's z; the four viewport
		// corners at that distance become a full-screen quad with UVs 0 to 1.
		float backgroundDepth = backgroundPosition - mainCamera.transform.position.z;
        Debug.Log("Background: " + backgroundDepth);
		mesh.vertices = new Vector3[]{
			mainCamera.ViewportToWorldPoint(new Vector3( 0,  0, backgroundDepth)),
			mainCamera.ViewportToWorldPoint(new Vector3( 1,  0, backgroundDepth)),
			mainCamera.ViewportToWorldPoint(new Vector3( 1,  1, backgroundDepth)),
			mainCamera.ViewportToWorldPoint(new Vector3( 0,  1, backgroundDepth))
		}; 
		mesh.normals = new Vector3[]{-Vector3.forward, -Vector3.forward, -Vector3.forward, -Vector3.forward}; 
		mesh.uv = new Vector2[]{
			new Vector2 (0, 0),
			new Vector2 (1, 0),
			new Vector2 (1, 1),
			new Vector2 (0, 1)
		}; 
		mesh.triangles = new int[]{0, 2, 1, 0, 3, 2}; 
 
 	}
}
