/*
 * Every frame, draws an arched line between two UI nodes with a LineRenderer. The nodes' screen
 * positions become world points with z flattened to 0. The line is sampled at segments + 1 points,
 * and each point is lifted by a sine bump that peaks at the midpoint. The test transform is placed
 * back in screen space at the arch's top.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConnectImages : MonoBehaviour
{
    public bool perpCurve;
    public Transform nodeA, nodeB;
    public Transform test;

    [SerializeField] private LineRenderer line;
    public int segments = 20;
    public float curveHeight = 2f;

    void Update()
    {
        // The node positions are fed to ScreenToWorldPoint, so they are read as screen-space
        // coordinates.
        Vector3 pointA = new Vector3(Camera.main.ScreenToWorldPoint(nodeA.position).x, Camera.main.ScreenToWorldPoint(nodeA.position).y, 0);
        Vector3 pointB = new Vector3(Camera.main.ScreenToWorldPoint(nodeB.position).x, Camera.main.ScreenToWorldPoint(nodeB.position).y, 0);

        // The midpoint raised by curveHeight equals the arch's peak, since the sine term reaches 1
        // at t = 0.5.
        Vector3 midPoint = (pointA + pointB) / 2 + Vector3.up * curveHeight;
        test.position = Camera.main.WorldToScreenPoint(midPoint);

        line.positionCount = segments + 1;

        for (int i = 0; i <= segments; i++)
        {
            // With segments = 20, i = 10 gives t = 0.5 and sin(0.5π) = 1, lifting that point by
            // the full curveHeight; the ends (t = 0 and 1) get no lift.
            float t = (float)i / segments;
            Vector3 point = Vector3.Lerp(pointA, pointB, t);
            float arch = Mathf.Sin(t * Mathf.PI) * curveHeight;

            point.y += arch;
            line.SetPosition(i, point);
        }

    }
}
