/*
 * Holds one hexagonal tile: a base object plus one object per way line, along with the logical
 * sides each line joins. TurnCW and TurnCCW update those sides at once and set a target angle.
 * Rotate is then called repeatedly to ease the visible objects toward that angle, or
 * FinishRotation snaps them there. AddRedLine follows a path entering at one side, reports where
 * it leaves, and moves the matched line's mesh from the shared sample combiner to the highlighted
 * one. The other methods move, show, hide, parent, scale or destroy all of the tile's objects
 * together.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HexagonInfo {
    /// <summary>
    /// Sides are numbered 0 to 5 clockwise from the top, as in the sketch below, so every endpoint
    /// update wraps modulo this count.
    /// </summary>
    private const byte HexagonSides = 6;

 // 0
// 5 1
// 4 2
 // 3

    private WayLine[] _ways;
    /// <summary>
    /// Index 0 is the base tile and index i + 1 is the visual for _ways[i], a pairing AddRedLine
    /// relies on.
    /// </summary>
    private List<GameObject> _allObjects;
   
    /// <summary>
    /// Counts 60-degree steps, positive clockwise, and is never wrapped, so three CCW turns give -3
    /// and a target angle of -180.
    /// </summary>
    private int _currentRotation;

    public bool isCombined;

    //moving
    private float _destRotation;
    private float _presentRotation;
    private bool _needRotation;

    /// <summary>
    /// Combiner ids of the way objects, filled once in _ways order on the first AddRedLine, so
    /// _toDelete[i] belongs to _ways[i].
    /// </summary>
    private List<int> _toDelete;

    public HexagonInfo(WayLine[] ways, List<GameObject> hexagon)
    {
        _allObjects = new List<GameObject>();
        _toDelete = new List<int>();

        _ways = ways;
        _currentRotation = 0;

        _destRotation = 0;
        _presentRotation = 0;
        _needRotation = false;

        _allObjects.AddRange(hexagon);
    }

    /// <summary>
    /// розвернуть лінії на 60 градусів вправо та провести смугу руху
    /// </summary>
    public void TurnCW()
    {
        _currentRotation++;
        _destRotation = _currentRotation * 60;

        _needRotation = true;

        for (int i = 0; i < _ways.Length; i++ )
        {
            // Each endpoint moves one side clockwise with wraparound: side 5 becomes 0 and side 2
            // becomes 3.
            _ways[i].x = (_ways[i].x + 1) % HexagonSides;
            _ways[i].y = (_ways[i].y + 1) % HexagonSides;
        }        
    }
    /// <summary>
    /// розвернуть лінії на 60 градусів вліво та провести смугу руху
    /// </summary>
    public void TurnCCW()
    {
        _currentRotation--;
        _destRotation = _currentRotation * 60;
        _needRotation = true;

        for (int i = 0; i < _ways.Length; i++ )
        {
            // Steps back one side; side 0 wraps to 5 instead of going negative.
            _ways[i].x = (_ways[i].x - 1 > -1 ? _ways[i].x - 1 : HexagonSides - 1);
            _ways[i].y = (_ways[i].y - 1 > -1 ? _ways[i].y - 1 : HexagonSides - 1);
        }
    }
    /// <summary>
    /// Обертання
    /// </summary>
    public bool Rotate() //(В ОНОВЛЕННЯ)
    {
        // Each call closes one eighth of the remaining gap, so going from 0 toward 60 the steps
        // are 7.5, then about 6.56, and keep shrinking.
        if (_needRotation && _destRotation != _presentRotation)
        {
            // The base object turns in the opposite direction to the way objects, by the same
            // amount.
            _allObjects[0].transform.Rotate(0, -(_destRotation - _presentRotation) / 8, 0);
            for (int i = 1; i < _allObjects.Count; i++)
            {
                _allObjects[i].transform.Rotate(0, (_destRotation - _presentRotation) / 8, 0);                
            }
            _presentRotation += (_destRotation - _presentRotation) / 8;

            // Once less than one degree remains, the rest is applied in one step and the animation
            // ends; this call still returns true.
            if (Mathf.Abs(_destRotation - _presentRotation) < 1)
            {
                _allObjects[0].transform.Rotate(0, -(_destRotation - _presentRotation), 0);
                for (int i = 1; i < _allObjects.Count; i++)
                {
                    _allObjects[i].transform.Rotate(0, _destRotation - _presentRotation, 0);
                }
                _presentRotation = _destRotation;
                _needRotation = false;
            }
            return true;
        }
        return false;
    }
 
    /// <summary>
    /// Завершення обертання
    /// </summary>
    public void FinishRotation()
    {
        // Applies whatever angle is still outstanding in one step, without waiting for further
        // Rotate calls.
        _allObjects[0].transform.Rotate(0, -(_destRotation - _presentRotation), 0);
        for (int i = 1; i < _allObjects.Count; i++)
        {
            _allObjects[i].transform.Rotate(0, _destRotation - _presentRotation, 0);
        }
        _presentRotation = _destRotation;
        _needRotation = false;

        Debug.Log("FinishRotation");
    }

    /// <summary>
    /// Returns the exit side and the exit flag as 0 or 1. It takes the first way with an end at
    /// wayIn whose flag at that end equals side, or a loop way with both ends on wayIn. If no way
    /// matches, it returns MainController.Error.
    /// </summary>
    public Vector2 AddRedLine(int wayIn, bool side)
    {       
        for (int i=0; i< _ways.Length; i++)
        {
            if (_ways[i].y == wayIn || _ways[i].x == wayIn)
            {
                if (_ways[i].x == wayIn)
                {
                    if (side == _ways[i].sideX || _ways[i].y == _ways[i].x)
                    {
                        // On a loop the flag passes through unchanged; otherwise the exit flag is
                        // the inverse of the far end's flag, so sideY false gives 1.
                        bool temp = (_ways[i].x == _ways[i].y ? side : !(_ways[i].sideY));

                        // On the first highlight of this tile, the base goes to the background
                        // combiner and each way object goes to the sample combiner, with their ids
                        // recorded in order.
                        if (!isCombined)
                        {
                            MainController._waysBgCombine.AddMesh(_allObjects[0]);
                            for (int j = 1; j < _allObjects.Count; j++)
                                _toDelete.Add(MainController._waysSampleCombine.AddMesh(_allObjects[j]));
                            isCombined = true;
                        }
                        MainController._waysSampleCombine.RemoveMesh(_toDelete[i]);

                        _allObjects[i + 1].transform.Translate(0, 0.2f, 0);
                        MainController._waysHighlitedCombine.AddMesh(_allObjects[i + 1]);

                        return new Vector2(_ways[i].y, Convert.ToByte(temp));
                    }
                }
                else
                {
                    if (side == _ways[i].sideY || _ways[i].y == _ways[i].x)
                    {
                        bool temp = (_ways[i].x == _ways[i].y ? side : !(_ways[i].sideX));

                        if (!isCombined)
                        {
                            MainController._waysBgCombine.AddMesh(_allObjects[0]);
                            for (int j = 1; j < _allObjects.Count; j++)
                                _toDelete.Add(MainController._waysSampleCombine.AddMesh(_allObjects[j]));
                            isCombined = true;
                        }
                        MainController._waysSampleCombine.RemoveMesh(_toDelete[i]);

                        _allObjects[i + 1].transform.Translate(0, 0.2f, 0);
                        MainController._waysHighlitedCombine.AddMesh(_allObjects[i + 1]);

                        return new Vector2(_ways[i].x, Convert.ToByte(temp));
                    }
                }
            }
        }
        return MainController.Error;
    }

    public Transform GetTransform()
    {
        return _allObjects[0].transform;
    }

    public Vector3 GetPosition()
    {
        return _allObjects[0].transform.position;
    }

    public List<GameObject> GetAllGameObject()
    {
        return _allObjects;
    }

    public void Destroy()
    {
        foreach (GameObject temp in _allObjects)
            GameObject.Destroy(temp);
    }

    public bool CheckPosition(Vector3 pos)
    {
        if (_allObjects[0].transform.position == pos)
            return true;
        return false;
    }

    public void Deactivate()
    {
        foreach (GameObject go in _allObjects)
            go.active = false;
    }

    public void Activate()
    {
        foreach (GameObject go in _allObjects)
            go.active = true;
    }    

    public void AddParent(GameObject parent)
    {
        foreach (GameObject go in _allObjects)
            go.transform.parent = parent.transform;
    }

    /// <summary>
    /// Grows the base to 1.05 on x and z over one second, then calls StopScaleUpdate on
    /// MainController's object. Way objects shrink to 0.07, and a negative x scale stays negative.
    /// </summary>
    public void ScaleIt()
    {
        iTween.ScaleTo(_allObjects[0], iTween.Hash("x", 1.05f, "z", 1.05f, "time", 1f, "oncompletetarget", MainController.g_instance.gameObject, "oncomplete", "StopScaleUpdate"));

        for (int i = 1; i < _allObjects.Count; i++)
            if (_allObjects[i].transform.localScale.x > 0)
                iTween.ScaleTo(_allObjects[i], iTween.Hash("x", 0.07f, "z", 0.07f, "time", 1f));
            else
                iTween.ScaleTo(_allObjects[i], iTween.Hash("x", -0.07f, "z", 0.07f, "time", 1f));
    }
}
