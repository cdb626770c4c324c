// Stand-in for the tween library's GoSpline: a path through the given points, walked at an even
// speed along its straight segments.
using UnityEngine;

public class GoSpline
{
    private readonly Vector3[] _nodes;
    private readonly float[] _lengths;
    private readonly float _totalLength;

    public GoSpline(Vector3[] nodes)
    {
        _nodes = nodes;
        _lengths = new float[nodes.Length];
        for (int i = 1; i < nodes.Length; i++)
        {
            _lengths[i] = (nodes[i] - nodes[i - 1]).magnitude;
            _totalLength += _lengths[i];
        }
    }

    /// <summary>The point at fraction t (0..1) of the path's length.</summary>
    public Vector3 GetPoint(float t)
    {
        if (_nodes.Length == 1 || _totalLength <= 0f || t <= 0f)
        {
            return _nodes[0];
        }
        float distance = System.Math.Min(t, 1f) * _totalLength;
        for (int i = 1; i < _nodes.Length; i++)
        {
            if (distance <= _lengths[i] || i == _nodes.Length - 1)
            {
                float s = _lengths[i] > 0f ? System.Math.Min(distance / _lengths[i], 1f) : 1f;
                return _nodes[i - 1] + (_nodes[i] - _nodes[i - 1]) * s;
            }
            distance -= _lengths[i];
        }
        return _nodes[_nodes.Length - 1];
    }
}
