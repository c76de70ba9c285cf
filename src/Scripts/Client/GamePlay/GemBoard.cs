using System.Collections.Generic;
using UnityEngine;

namespace Scripts.Client.GamePlay
{
    public struct GemLocation
    {
        public int Column;
        public int Row;

        public GemLocation(int column, int row)
        {
            Column = column;
            Row = row;
        }
    }

    /// <summary>
    /// The board's cells lie on a grid of CellSize world units from the board's position, column
    /// along x and row along y.
    /// </summary>
    public class GemBoard : MonoBehaviour
    {
        public float CellSize = 1f;
        public List<GameObject> GemSlots = new List<GameObject>();
        public GameObject HintAnimationPrefab;

        public bool Interactive { get; set; }

        public Vector3 GetWorldPosition(GemLocation location)
        {
            return transform.position + new Vector3(location.Column * CellSize, location.Row * CellSize);
        }

        public void HideGemSlots(bool hide)
        {
            GemSlots.ForEach(s => s.SetActive(!hide));
        }

        public void CreateGemBoardHintAnimation()
        {
            Instantiate(HintAnimationPrefab, transform);
        }
    }
}
