/*
 * Builds the procedure-flow editor from the server at start: the node-type palette and the saved
 * nodes of the current experiment. Both requests go through ProcedureFlowManager.SendRequest and
 * are parsed by JsonUtility into the nested wrapper classes. Each type row becomes an
 * InitProcedureFlowTypes button. Each node row is positioned, coloured and registered in
 * SaveProcedureFlow.CurrentNodes, and its socket records are copied onto those of its SocketTarget
 * children whose direction matches.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

public class InitProcedureFlow : MonoBehaviour
{

    /// <summary>
    /// These nested classes mirror the response rows; their field names must match the JSON keys.
    /// </summary>
    [System.Serializable]
    public class TypeData
    {
        public int type_id;
        public string name;
    }
    [System.Serializable]
    public class TypeDataArray
    {
        public TypeData[] QueryResult;
    }

    [System.Serializable]
    public class NodesData
    {
        public int node_id;
        public int experiment_id;
        public int type_id;
        public string title;
        public string content;
        public string position;
        public string image_url;
        public string type_name;
        /// <summary>
        /// Each node row carries its own socket array, so the sockets arrive together with their
        /// node.
        /// </summary>
        public SocketData[] sockets;
    }
    [System.Serializable]
    public class NodesArray
    {
        public NodesData[] QueryResult;
    }

    [System.Serializable]
    public class SocketData
    {
        public string socket_id;
        public string direction;
        public string linked_sockets_id;
        public string notes;
    }

    [SerializeField] private GameObject TypePrefab;
    [SerializeField] private Transform TypesParent;

    [Space]
    [SerializeField] private GameObject NodePrefab;
    [SerializeField] private Transform NodesParent;
    void Start()
    {
        // Each request finishes through its own coroutine callback, so the palette and the nodes
        // can fill in either order.
        GetNodeTypes();
        GetProcedureFlowNodes();
    }
    #region Node Types
    private void GetNodeTypes()
    {
        WWWForm form = new WWWForm();
        form.AddField("query", "select_node_types");

        StartCoroutine(ProcedureFlowManager.instance.SendRequest(form, result =>
        {
            var jsonResult = JsonUtility.FromJson<TypeDataArray>(result);
            foreach (var item in jsonResult.QueryResult)
            {
                var CurrentType = Instantiate(TypePrefab, TypesParent.transform);
                CurrentType.GetComponent<InitProcedureFlowTypes>().InitDetails(item.type_id, item.name);
            }
        }));
    }
    #endregion

    #region Node 
    public void GetProcedureFlowNodes()
    {
        // Removes nodes already shown so that reloading does not duplicate them.
        foreach (Transform item in NodesParent.transform)
        {
            Destroy(item.gameObject);
        }
        WWWForm form = new WWWForm();
        form.AddField("query", "select_procedure_flow_nodes");
        form.AddField("experiment_id", PlayerPrefs.GetInt("ExperimentId"));

        StartCoroutine(ProcedureFlowManager.instance.SendRequest(form, result =>
        {
            var jsonResult = JsonUtility.FromJson<NodesArray>(result);
            foreach (var item in jsonResult.QueryResult)
            {
                var CurrentNode = Instantiate(NodePrefab, NodesParent.transform);
                CurrentNode.GetComponent<InitProcedureFlowNode>().InitDetailsFromCloud(item.node_id, item.type_name, item.experiment_id, item.type_id, item.title, item.content, item.position, item.image_url);

                // Loaded nodes are registered as existing ones, while AddNodePanel puts new nodes
                // in NodesToInsert.
                SaveProcedureFlow.Instance.CurrentNodes.Add(CurrentNode.GetComponent<InitProcedureFlowNode>());

                foreach (var socketData in item.sockets)
                {
                    foreach (var nodeSocket in CurrentNode.GetComponentsInChildren<SocketTarget>())
                    {
                        // The string form of Direction is compared with the stored direction text.
                        // For example, a SocketTarget whose Direction prints as "Left" takes only
                        // the record with direction "Left". A SocketTarget with no matching record
                        // keeps its prefab values.
                        if (nodeSocket.Direction.ToString() == socketData.direction)
                        {
                            nodeSocket.SelfId = socketData.socket_id;
                            nodeSocket.LinkedTargetId = socketData.linked_sockets_id;
                            nodeSocket.text = socketData.notes;
                        }
                    }
                }
            }
        }));
    }
    #endregion
}
