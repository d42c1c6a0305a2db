/*
 * Stores the board as a square grid in flat arrays indexed offset * row + col. An outer ring of -1
 * sentinels surrounds a ring of empty cells, and an inner columns by columns block holds digit
 * pairs that sum to 10. After InitValues and Initialize, PlaceOptions spawns a tile per
 * non-sentinel cell and FillValues writes the values; PlaceValues then needs both to spawn a piece
 * on each positive cell. SearchPath runs a breadth-first search over the same arrays and returns
 * the turning points of a route whose bends fall only on empty cells.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Search node: a cell index plus the node it was reached from, so following previous leads back to
/// the start.
/// </summary>
class Cell
{
    public int index;
    public Cell previous;

    public Cell(int index, Cell previous)
    {
        this.index = index;
        this.previous = previous;
    }
}

public class NTBoard : MonoBehaviour
{

    private MiniGameScreenInfo miniGameScreenInfo;
    private NumberTwins_Logic logic;

    private Transform[] placements = new Transform[0];
    private Transform[] pieces = new Transform[0];
    private bool[] visited = new bool[0];
    private int[] mapValues = new int[0];
    private int[] cellsAvailable = new int[0];

    /// <summary>
    /// FIFO queue of nodes; AnalizeBag always takes the front entry, which makes the search
    /// breadth-first.
    /// </summary>
    private List<Cell> bag = new List<Cell>();

    private GameObject anchor;
    private int piecesAvailable;
    private int offset;
    private int cells;
    private int rowSize;

    private Transform placement;
    private Transform[] prefabs = new Transform[9];


    public void InitValues(NumberTwins_Logic logic, MiniGameScreenInfo miniGameScreenInfo, Transform placement, Transform[] prefabs)
    {
        this.logic = logic;
        this.miniGameScreenInfo = miniGameScreenInfo;
        this.placement = placement;
        this.prefabs = prefabs;
    }

    public void Initialize(int columns)
    {
        if (anchor != null)
        {
            // Removing the old anchor clears every tile and piece from an earlier board, since all
            // of them are parented under it.
            DestroyObject(anchor);
        }

        anchor = new GameObject("Anchor");
        anchor.transform.position = new Vector3(1f, 1f, 0f);

        // Example: columns 4 gives offset 8, 64 cells and rowSize 6, that is, a 4 by 4 block
        // inside one empty ring and one sentinel ring.
        offset = columns + 4;
        cells = offset * offset;
        rowSize = columns + 2;

        placements = new Transform[cells];
        pieces = new Transform[cells];
        mapValues = new int[cells];
        visited = new bool[cells];
        piecesAvailable = 0;
        cellsAvailable = new int[columns * columns];
    }

    public void Clear()
    {
        if (anchor != null)
        {
            DestroyObject(anchor);
        }
    }

    public void PlaceOptions()
    {
        // rowSize / 2 is integer division, so rowSize 6 puts tiles from x -2.5 to 2.5 and rowSize
        // 5 starts them at -1.5. y drops by one per row, so row indices grow downward.
        float x = -rowSize / 2 + 0.5f;
        float y = rowSize / 2 - 0.5f;
        for (int rows = 1; rows < offset - 1; rows++)
        {
            for (int cols = 1; cols < offset - 1; cols++)
            {
                Transform clone = (Transform)Instantiate(placement, new Vector3(x, y, 5f), Quaternion.identity);
                clone.parent = anchor.transform;
                placements[offset * rows + cols] = clone;
                x++;
            }
            x = -rowSize / 2 + 0.5f;
            y--;
        }
    }

    public void FillValues()
    {
        for (int rows = 0; rows < offset; rows++)
        {
            for (int cols = 0; cols < offset; cols++)
            {
                // The -1 border stops every straight walk in SearchNoEmptyCell before it leaves
                // the array.
                if (rows == 0 || cols == 0 || rows == offset - 1 || cols == offset - 1)
                {
                    mapValues[offset * rows + cols] = -1;
                }
                else
                {
                    mapValues[offset * rows + cols] = 0;
                }
            }
        }

        int cont = 0;
        // Only rows and columns 2 through offset - 3 get values; ring 1 stays 0 so routes can pass
        // around the block.
        for (int rows = 2; rows < offset - 2; rows++)
        {
            for (int cols = 2; cols < offset - 2; cols++)
            {
                cellsAvailable[cont++] = offset * rows + cols;
            }
        }
        while (cellsAvailable.Length > 0)
        {
            // Each pass fills two random remaining cells with value1 from 1 to 9 and its
            // complement, for example 3 and 7.
            int value1 = Random.Range(1, 10);
            int value2 = 10 - value1;
            int nextCell = NextEmptyCell();
            int nextBuddy = NextEmptyCell();
            mapValues[nextCell] = value1;
            mapValues[nextBuddy] = value2;
        }
    }

    public void PlaceValues()
    {
        for (int cont = 0; cont < mapValues.Length; cont++)
        {
            Transform tile = placements[cont];
            // Sentinel slots have no tile, but their -1 value keeps them out of this branch that
            // reads the tile position.
            if (mapValues[cont] > 0)
            {
                Vector3 pos = tile.position;
                // Value v uses prefabs[v - 1], so the prefab array must cover 1 through 9. Each
                // piece gets its cell index as tileId and starts with mouse detection off.
                Transform clone = (Transform)Instantiate(prefabs[mapValues[cont] - 1], new Vector3(pos.x, pos.y, 0f), Quaternion.identity);
                clone.parent = anchor.transform;
                NTTitleMovement tileMovement = clone.GetComponent<NTTitleMovement>();
                tileMovement.miniGameManager = miniGameScreenInfo.miniGameManager;
                tileMovement.tileId = cont;
                tileMovement.mainLogic = logic;

                NTMouseDetection tileDetection = clone.GetComponentInChildren<NTMouseDetection>();
                tileDetection.SetDetect(false);

                pieces[cont] = clone;
                piecesAvailable++;
            }
        }
    }

    public int GetPiecesAvailable()
    {
        return piecesAvailable;
    }

    public Transform GetPiece(int index)
    {
        return pieces[index];
    }

    public int GetValue(int index)
    {
        return mapValues[index];
    }

    public void SetValue(int index, int value)
    {
        mapValues[index] = value;
    }

    public void SelectPiece(int index, Color selectedColor)
    {
        Renderer quad = pieces[index].GetComponentInChildren<Renderer>();
        quad.material.color = selectedColor;
    }

    public void UnselectPieces(Color unselectedColor)
    {
        for (int cont = 0; cont < pieces.Length; cont++)
        {
            if (pieces[cont] != null)
            {
                Renderer quad = pieces[cont].GetComponentInChildren<Renderer>();
                quad.material.color = unselectedColor;
            }
        }
    }

    public void DestroyPiece(int index)
    {
        DestroyObject(pieces[index].gameObject);
        piecesAvailable--;
    }

    private void PrintPathCell(Cell lastCell)
    {
        string pm = string.Empty;
        for (Cell nodo = lastCell; nodo != null; nodo = nodo.previous)
        {
            pm += nodo.index + ":";
        }
        Debug.Log(pm);
    }

    private int NextEmptyCell()
    {
        // Removes a random entry by copying the rest into an array one element shorter.
        int nextPos = Random.Range(0, cellsAvailable.Length);
        int nextCell = cellsAvailable[nextPos];
        int[] buffer = new int[cellsAvailable.Length - 1];
        int pointer = 0;
        for (int cont = 0; cont < cellsAvailable.Length; cont++)
        {
            if (cont != nextPos)
            {
                buffer[pointer++] = cellsAvailable[cont];
            }
        }
        cellsAvailable = buffer;
        return nextCell;
    }

    private Vector3[] BuildPath(Cell lastCell)
    {
        // Nodes are read from the end back to the start, so positions run from lastIndex to
        // initialIndex. Cells on one straight stretch all link to the cell where it began, so only
        // the end, the turning cells and the start appear.
        if (lastCell == null)
        {
            return new Vector3[0];
        }
        List<int> listPos = new List<int>();
        for (Cell nodo = lastCell; nodo != null; nodo = nodo.previous)
        {
            listPos.Add(nodo.index);
        }
        Vector3[] posiciones = new Vector3[listPos.Count];
        for (int cont = 0; cont < listPos.Count; cont++)
        {
            posiciones[cont] = placements[listPos[cont]].position;
        }
        Debug.Log("Puntos encontrados:" + posiciones.Length + " Rutas Encontradas:" + bag.Count);
        return posiciones;
    }

    public Vector3[] SearchPath(int initialIndex, int lastIndex)
    {
        bag.Clear();
        // A fresh array each search keeps marks from an earlier search from blocking this one.
        visited = new bool[cells];
        Cell nodo = new Cell(initialIndex, null);
        bag.Add(nodo);

        // The start cell holds a piece, which AnalizeBag would never expand, so its four walks are
        // seeded here.
        SearchNoEmptyCell(initialIndex, 1, nodo);
        SearchNoEmptyCell(initialIndex, 2, nodo);
        SearchNoEmptyCell(initialIndex, 3, nodo);
        SearchNoEmptyCell(initialIndex, 4, nodo);
        Cell lastCell = AnalizeBag(lastIndex);
        return BuildPath(lastCell);
    }

    /// <summary>
    /// Returns the first node found at lastIndex, or null when the queue runs out. Only unvisited
    /// empty cells expand, so the target piece can be reached but no piece can be crossed.
    /// </summary>
    private Cell AnalizeBag(int lastIndex)
    {
        while (bag.Count >= 1)
        {
            Cell nodo = bag[0];
            bag.Remove(nodo);
            if (nodo.index == lastIndex)
                return nodo;
            if (!visited[nodo.index])
            {
                visited[nodo.index] = true;
                if ((mapValues[nodo.index]) == 0)
                {
                    SearchNoEmptyCell(nodo.index, 1, nodo);
                    SearchNoEmptyCell(nodo.index, 2, nodo);
                    SearchNoEmptyCell(nodo.index, 3, nodo);
                    SearchNoEmptyCell(nodo.index, 4, nodo);
                }
            }
        }
        return null;
    }

    private void SearchNoEmptyCell(int index, int direccion, Cell previous)
    {
        // Queues every cell along one direction, all linked to the same previous node, up to and
        // including the first nonzero cell. Directions 1 to 4 step by +1, +offset, -1 and -offset,
        // so direction 2 moves down a row.
        int value = 0, sum = 0;
        //Derecha
        if (direccion == 1)
        {
            sum = 1;
        }//Abajo
        else if (direccion == 2)
        {
            sum = offset;
        }//Izquierda
        else if (direccion == 3)
        {
            sum = -1;
        }//Arriba
        else if (direccion == 4)
        {
            sum = offset * (-1);
        }
        int cont = 1;
        while (true)
        {
            value = mapValues[index + sum * cont];
            bag.Add(new Cell(index + sum * cont, previous));
            if (value != 0)
            {
                break;
            }
            cont++;
        }
    }

}
