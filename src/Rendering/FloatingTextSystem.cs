/*
 * Keeps short-lived text labels. Add appends a label with its lifetime. Update ages each label,
 * drops expired ones and drifts the rest upward 35 px per second. Draw centers each label on its X
 * position with a drop shadow and fades it as its life runs out. Update must be called every frame
 * with the elapsed time, or labels neither move nor expire.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using Raylib_cs;

namespace Tetris.Rendering;

public sealed class FloatingTextSystem
{
    /// <summary>
    /// This is a value type, so an item read from the list is a copy and any change must be stored
    /// back.
    /// </summary>
    private struct FloatingItem
    {
        public string Text;
        public Vector2 Position;
        public Color Color;
        public int FontSize;
        public float Life;
        public float MaxLife;
    }

    private readonly List<FloatingItem> _items = new List<FloatingItem>(16);

    public void Add(string text, Vector2 position, Color color, int fontSize = 26, float duration = 1.2f)
    {
        _items.Add(new FloatingItem
        {
            Text = text,
            Position = position,
            Color = color,
            FontSize = fontSize,
            Life = duration,
            MaxLife = duration
        });
    }

    public void Update(float dt)
    {
        // The loop runs backward so RemoveAt does not shift items that have not been visited yet.
        for (int i = _items.Count - 1; i >= 0; i--)
        {
            var item = _items[i];
            item.Life -= dt;
            if (item.Life <= 0)
            {
                _items.RemoveAt(i);
                continue;
            }
            // Float upward gently
            item.Position.Y -= 35f * dt;
            // The modified copy is written back; without this line, the drift and aging would be
            // lost.
            _items[i] = item;
        }
    }

    public void Draw()
    {
        for (int i = 0; i < _items.Count; i++)
        {
            var item = _items[i];
            float alpha = item.Life / item.MaxLife;
            // Scaling by 1.5 keeps the label fully opaque for its first third of life. Halfway
            // through, 0.5 × 1.5 = 0.75 gives an alpha of 191.
            byte a = (byte)(255 * Math.Clamp(alpha * 1.5f, 0f, 1f));
            
            int width = Raylib.MeasureText(item.Text, item.FontSize);
            // Position.X is the label's horizontal center, while Position.Y is its top edge.
            int tx = (int)(item.Position.X - width / 2f);
            int ty = (int)(item.Position.Y);

            // Drawn with drop shadow
            Raylib.DrawText(item.Text, tx + 2, ty + 2, item.FontSize, new Color(0, 0, 0, (int)(a * 0.7f)));
            Color renderColor = new Color(item.Color.R, item.Color.G, item.Color.B, a);
            Raylib.DrawText(item.Text, tx, ty, item.FontSize, renderColor);
        }
    }

    public void Clear()
    {
        _items.Clear();
    }
}
