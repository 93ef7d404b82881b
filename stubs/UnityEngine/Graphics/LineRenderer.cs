// Stand-in for UnityEngine.LineRenderer and UnityEngine.TrailRenderer (Unity engine): keep the points, colours
// and sorting the game sets; draw nothing.
using System;

namespace UnityEngine
{
    public sealed class LineRenderer : Renderer
    {
        Vector3[] _positions = new Vector3[2];

        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        public int positionCount
        {
            get => _positions.Length;
            set => Array.Resize(ref _positions, Math.Max(0, value));
        }

        // Copies as many points as the line has (positionCount), from the start of the array.
        public void SetPositions(Vector3[] positions)
        {
            if (positions == null) throw new ArgumentNullException(nameof(positions));
            Array.Copy(positions, _positions, Math.Min(positions.Length, _positions.Length));
        }

        public Vector3 GetPosition(int index) => _positions[index];

        internal override void CopyState(Object from)
        {
            base.CopyState(from);
            if (!(from is LineRenderer l)) return;
            _positions = (Vector3[])l._positions.Clone();
            startColor = l.startColor;
            endColor = l.endColor;
        }
    }

    public sealed class TrailRenderer : Renderer
    {
    }
}
