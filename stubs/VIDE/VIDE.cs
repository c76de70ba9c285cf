// Stand-in for the VIDE Dialogues package: a dialogue is a JSON file Resources/Dialogues/<name>.json,
// {"nodes":[{"tag":"<speaker key>","extraData":"<portrait>","npcComment":["line", ...]}, ...]}, played node by node
// and line by line.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class VIDE_Assign : MonoBehaviour
{
    public bool Initialized { get; private set; }

    public void Initialize()
    {
        Initialized = true;
    }
}

public static class VIDE_Data
{
    public class NodeData
    {
        public string tag;
        public string extraData;
        public string[] npcComment;
        public int npcCommentIndex;
    }

    class Dialogue
    {
        public List<NodeData> nodes = new List<NodeData>();
    }

    static Dialogue _dialogue;
    static int _nodeIndex;

    public static bool isLoaded => _dialogue != null;

    public static NodeData nodeData => isLoaded ? _dialogue.nodes[_nodeIndex] : null;

    /// <summary>Loads the dialogue and answers its first line, or null when there is no such dialogue.</summary>
    public static NodeData BeginDialogue(string dialogueName)
    {
        var file = Resources.Load<TextAsset>("Dialogues/" + dialogueName);
        _dialogue = file == null ? null : JsonConvert.DeserializeObject<Dialogue>(file.text);
        if (_dialogue == null || _dialogue.nodes.Count == 0)
        {
            _dialogue = null;
            return null;
        }
        _nodeIndex = 0;
        _dialogue.nodes[0].npcCommentIndex = 0;
        return nodeData;
    }

    /// <summary>Answers the next line: the node's next comment, else the next node's first; null after the last.</summary>
    public static NodeData Next()
    {
        if (!isLoaded) return null;
        var node = nodeData;
        if (node.npcCommentIndex + 1 < node.npcComment.Length)
        {
            node.npcCommentIndex++;
            return node;
        }
        if (_nodeIndex + 1 >= _dialogue.nodes.Count) return null;
        _nodeIndex++;
        nodeData.npcCommentIndex = 0;
        return nodeData;
    }

    public static void EndDialogue()
    {
        _dialogue = null;
    }
}
