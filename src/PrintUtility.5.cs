/*
 * Renders one text object of a label onto a GDI+ surface. DrawLabel resolves the text, converts
 * the object's millimetre settings to device pixels, and fits the text to the field width by one
 * of three modes: wrapping lines, shrinking the font, or squeezing the text horizontally. A first
 * pass over the final lines measures the block height. The surface is then translated, rotated and
 * scaled horizontally, and the background is filled. A second pass places each line by alignment
 * and hands it to DrawSpacedLabelText, and the transform is reset and the font disposed before
 * returning.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using System.Drawing.Printing;
using System.Runtime.CompilerServices;
namespace LabelPrinter
{
    public partial class PrintUtility
    {
        /// <summary>
        /// The attribute keeps the JIT from inlining this method into its callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DrawLabel(Graphics graphics, PointF origin, List<LabelObject> labelObjects, LabelObject label, float scale)
        {
            // Text from the linked sources takes priority; the object's own objectdata is the
            // fallback, and the method draws nothing when both are null or empty.
            string text = GetDataFromSource(labelObjects, label.datachild_IDs, label.Variables);
            if (string.IsNullOrEmpty(text))
            {
                text = label.objectdata;
                if (string.IsNullOrEmpty(text))
                {
                    return;
                }
            }
            // A bell character in the text acts as a line break; it becomes CRLF here and is
            // reduced to a plain newline further down.
            text = text.Replace("\a", "\r\n");
            float dpi = graphics.DpiX;
            // Converts millimetres to device pixels at the current scale. Example: 300 dpi at
            // scale 1 gives 300 / 25.4 ≈ 11.81 pixels per mm, so an Xposition of 10 places the
            // text about 118 pixels right of origin.X.
            float pixelsPerMm = dpi / 25.4f * scale;
            PointF position = new PointF(origin.X + label.Xposition * pixelsPerMm, origin.Y + label.Yposition * pixelsPerMm);
            float blockWidth = 0.0f;
            float blockHeight = 0.0f;
            Font font = null;
            // Character gap, line gap and field width are stored in millimetres and use the same
            // conversion as the position.
            float charGap = label.chargap * pixelsPerMm;
            float lineGap = label.linegap * pixelsPerMm;
            float gapWidth = 0.0f;
            float maxWidth = label.textwidth * pixelsPerMm;
            try
            {
                // Only fontstyle values 0 through 4 select a style here. If CreateFont throws for
                // the requested face, the catch falls back to a fixed font in regular style at the
                // same size.
                if (label.fontstyle == 0)
                {
                    font = CreateFont(label.textfont, label.fontsize * scale, FontStyle.Regular);
                }
                else
                {
                    if (label.fontstyle == 1)
                    {
                        font = CreateFont(label.textfont, label.fontsize * scale, FontStyle.Bold);
                    }
                    else
                    {
                        if (label.fontstyle == 2)
                        {
                            font = CreateFont(label.textfont, label.fontsize * scale, FontStyle.Italic);
                        }
                        else
                        {
                            if (label.fontstyle == 3)
                            {
                                font = CreateFont(label.textfont, label.fontsize * scale, FontStyle.Bold | FontStyle.Italic);
                            }
                            else
                            {
                                if (label.fontstyle == 4)
                                {
                                    font = CreateFont(label.textfont, label.fontsize * scale, FontStyle.Underline);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                font = CreateFont("微软雅黑", label.fontsize * scale, FontStyle.Regular);
            }
            text = text.Replace("\r\n", "\n");
            // Mode 0 wraps each line to the field width; mode 2 shrinks the font until each line
            // fits; any other value measures the text and squeezes it horizontally.
            if (label.textwidthbeyound == 0)
            {
                string[] lines;
                if (text.IndexOf("\n") != -1)
                {
                    lines = text.Split(new string[] { "\n" }, StringSplitOptions.None);
                }
                else
                {
                    lines = new string[] { text };
                }
                // The width of the first line's first character serves as a right-hand margin for
                // wrapping. An empty first line is measured with a placeholder letter, so the
                // margin is never zero.
                string firstChar = lines[0].Length > 0 ? lines[0].Substring(0, 1) : "";
                if (string.IsNullOrEmpty(firstChar))
                {
                    firstChar = "a";
                }
                SizeF firstCharSize = graphics.MeasureString(firstChar, font, 0, stringFormat);
                for (int lineIndex = 0; lineIndex < lines.Length; lineIndex++)
                {
                    float segmentWidth = 0.0f;
                    string line = lines[lineIndex];
                    string wrapped = "";
                    int segmentStart = 0;
                    // An empty line becomes a single space, so the segment loop runs at least once
                    // and the line survives as a blank line.
                    if (line.Length == 0)
                    {
                        line = " ";
                    }
                    // The segment grows one character at a time from segmentStart and is measured
                    // on each step. When its width exceeds the field width minus the margin, or
                    // the line ends, the segment is cut. The character that crossed the limit
                    // stays in that segment, and the next segment starts after it.
                    for (int segmentEnd = 1; segmentEnd <= line.Length; segmentEnd++)
                    {
                        string segment = line.Substring(segmentStart, segmentEnd - segmentStart);
                        SizeF size = graphics.MeasureString(segment, font, 0, stringFormat);
                        segmentWidth = size.Width;
                        // A segment of n characters has n − 1 gaps between them. Example: 5
                        // characters with a 2-pixel gap add 8 pixels.
                        gapWidth = (segment.Length - 1) * charGap;
                        blockWidth = blockWidth > segmentWidth + gapWidth ? blockWidth : segmentWidth + gapWidth;
                        // Example: a 100-pixel field with a 10-pixel margin gives a 90-pixel
                        // limit. Segment widths of 40, 70 and then 95 cut at the third character,
                        // and blockWidth resets to 0 for the next segment.
                        if (blockWidth > maxWidth - firstCharSize.Width || segmentEnd == line.Length)
                        {
                            blockWidth = 0.0f;
                            segmentStart = segmentEnd;
                            if (segmentEnd < line.Length)
                            {
                                wrapped = (wrapped + segment) + "\n";
                            }
                            else
                            {
                                wrapped = wrapped + segment;
                            }
                        }
                    }
                    lines[lineIndex] = wrapped;
                }
                // After wrapping, the block always takes the full field width, so horizontal
                // alignment works against the field rather than the widest line.
                blockWidth = maxWidth;
                text = "";
                for (int lineIndex = 0; lineIndex < lines.Length; lineIndex++)
                {
                    if (lineIndex < lines.Length - 1)
                    {
                        text = (text + lines[lineIndex]) + "\n";
                    }
                    else
                    {
                        text = text + lines[lineIndex];
                    }
                }
            }
            else
            {
                if (label.textwidthbeyound == 2)
                {
                    string[] lines;
                    if (text.IndexOf("\n") != -1)
                    {
                        lines = text.Split(new string[] { "\n" }, StringSplitOptions.None);
                    }
                    else
                    {
                        lines = new string[] { text };
                    }
                    for (int lineIndex = 0; lineIndex < lines.Length; lineIndex++)
                    {
                        // fontSize restarts from label.fontsize for each line. The font object
                        // itself carries any shrinking over to the following lines and to the
                        // drawing pass.
                        float fontSize = label.fontsize;
                        string line = lines[lineIndex];
                        if (line.Length == 0)
                        {
                            line = " ";
                        }
                        float textWidth;
                        bool fitted = true;
                        // Each failed fit lowers the size by 0.5 and rebuilds the font. Example:
                        // from 10 the loop tries 9.5, 9.0 and so on; once a rebuilt size reaches
                        // 2.0 or less, the line is marked as not fitted and the loop stops with
                        // that small font.
                        while (true)
                        {
                            SizeF size = graphics.MeasureString(line, font, 0, stringFormat);
                            float measuredWidth = size.Width;
                            gapWidth = (line.Length - 1) * charGap;
                            textWidth = measuredWidth + gapWidth;
                            if (!(textWidth > maxWidth))
                            {
                                break;
                            }
                            {
                                fontSize -= 0.5f;
                                // The previous font is disposed before it is replaced, because
                                // each shrink step creates a new font.
                                font.Dispose();
                                try
                                {
                                    if (label.fontstyle == 0)
                                    {
                                        font = CreateFont(label.textfont, fontSize * scale, FontStyle.Regular);
                                    }
                                    else
                                    {
                                        if (label.fontstyle == 1)
                                        {
                                            font = CreateFont(label.textfont, fontSize * scale, FontStyle.Bold);
                                        }
                                        else
                                        {
                                            if (label.fontstyle == 2)
                                            {
                                                font = CreateFont(label.textfont, fontSize * scale, FontStyle.Italic);
                                            }
                                            else
                                            {
                                                if (label.fontstyle == 3)
                                                {
                                                    font = CreateFont(label.textfont, fontSize * scale, FontStyle.Bold | FontStyle.Italic);
                                                }
                                                else
                                                {
                                                    if (label.fontstyle == 4)
                                                    {
                                                        font = CreateFont(label.textfont, fontSize * scale, FontStyle.Underline);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                    font = CreateFont("微软雅黑", fontSize * scale, FontStyle.Regular);
                                }
                                if (!(fontSize > 2.0f))
                                {
                                    fitted = false;
                                    break;
                                }
                            }
                        }
                        // Only lines that fitted widen the block. A line that never fitted adds
                        // nothing, and blockWidth stays 0 when no line fits.
                        if (fitted && blockWidth < textWidth)
                        {
                            blockWidth = textWidth;
                        }
                    }
                }
                else
                {
                    string[] lines;
                    if (text.IndexOf("\n") != -1)
                    {
                        lines = text.Split(new string[] { "\n" }, StringSplitOptions.None);
                    }
                    else
                    {
                        lines = new string[] { text };
                    }
                    for (int lineIndex = 0; lineIndex < lines.Length; lineIndex++)
                    {
                        string line = lines[lineIndex];
                        if (line.Length == 0)
                        {
                            line = " ";
                        }
                        // This measures the widest line, including character gaps, so the squeeze
                        // factor below can bring it to the field width.
                        SizeF size = graphics.MeasureString(line, font, 0, stringFormat);
                        float measuredWidth = size.Width;
                        gapWidth = (line.Length - 1) * charGap;
                        blockWidth = blockWidth > measuredWidth + gapWidth ? blockWidth : measuredWidth + gapWidth;
                    }
                    // Squeeze factor, applied later as a horizontal scale. Example: a 600-pixel
                    // block in a 472-pixel field gives 472 / 600 = 0.787. Text that already fits
                    // is never stretched. A squeezed block keeps its own width, which the squeeze
                    // brings to the field width; one that fits takes the field width.
                    if (blockWidth > maxWidth)
                    {
                        label.charHZoom = maxWidth / blockWidth;
                    }
                    else
                    {
                        label.charHZoom = 1;
                        blockWidth = maxWidth;
                    }
                }
            }
            // Both passes below split the same final text, so the height measured in the first
            // pass matches the lines drawn in the second.
            string[] drawLines;
            if (text.IndexOf("\n") != -1)
            {
                drawLines = text.Split(new string[] { "\n" }, StringSplitOptions.None);
            }
            else
            {
                drawLines = new string[] { text };
            }
            float offsetY = 0.0f;
            for (int lineIndex = 0; lineIndex < drawLines.Length; lineIndex++)
            {
                string line = drawLines[lineIndex];
                // Empty lines are skipped entirely and add no vertical offset. If the first line
                // is empty, the first drawn line starts one line spacing down from the top.
                if (line.Length != 0)
                {
                    SizeF size = graphics.MeasureString(line, font, 0, stringFormat);
                    float lineHeight = size.Height;
                    if (lineIndex == 0)
                    {
                        offsetY = 0.0f;
                    }
                    else
                    {
                        // linegapindex 0 gives single spacing, 1 gives 1.5 times the line height,
                        // 2 gives double, and 3 adds the converted linegap to one line height.
                        // Each step uses the height of the line being placed.
                        if (label.linegapindex == 0)
                        {
                            offsetY = offsetY + lineHeight;
                        }
                        else
                        {
                            if (label.linegapindex == 1)
                            {
                                offsetY = offsetY + (lineHeight * 1.5f);
                            }
                            else
                            {
                                if (label.linegapindex == 2)
                                {
                                    offsetY = offsetY + (lineHeight * 2);
                                }
                                else
                                {
                                    if (label.linegapindex == 3)
                                    {
                                        offsetY = (offsetY + lineHeight) + lineGap;
                                    }
                                }
                            }
                        }
                    }
                    // The block ends at the last non-empty line, so a trailing line break adds
                    // no height.
                    blockHeight = offsetY + lineHeight;
                }
            }
            // Moving the origin to the text position first makes the rotation and the horizontal
            // scale below pivot on that point.
            graphics.TranslateTransform(position.X, position.Y);
            // direction values 1 to 7 map to fixed angles in degrees (1 → 270, 2 → 180, 3 → 90, 4
            // → 315, 5 → 225, 6 → 135, 7 → 45). Any other value leaves the text unrotated.
            if (label.direction == 1)
            {
                graphics.RotateTransform(270.0f);
            }
            else
            {
                if (label.direction == 2)
                {
                    graphics.RotateTransform(180.0f);
                }
                else
                {
                    if (label.direction == 3)
                    {
                        graphics.RotateTransform(90.0f);
                    }
                    else
                    {
                        if (label.direction == 4)
                        {
                            graphics.RotateTransform(315.0f);
                        }
                        else
                        {
                            if (label.direction == 5)
                            {
                                graphics.RotateTransform(225.0f);
                            }
                            else
                            {
                                if (label.direction == 6)
                                {
                                    graphics.RotateTransform(135.0f);
                                }
                                else
                                {
                                    if (label.direction == 7)
                                    {
                                        graphics.RotateTransform(45.0f);
                                    }
                                    else
                                    {
                                        graphics.RotateTransform(0.0f);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // charHZoom is only assigned in the squeeze mode; the other modes use whatever value
            // the label already holds. A zero becomes 0.1 so the scale stays non-zero and the
            // inverse scale applied at the end is defined.
            if (label.charHZoom == 0)
            {
                label.charHZoom = 0.1f;
            }
            graphics.ScaleTransform(label.charHZoom, 1);
            Color textColor = Color.Black;
            Color backColor = Color.White;
            if (dpi > 179.0f && scale == 1.0f && textColor != Color.White)
            {
                textColor = Color.Black;
            }
            // With blackbackground set, the rectangle is filled in the text colour and the lines
            // are drawn in the background colour, which inverts the text. A transparent object
            // gets no fill at all.
            if (label.blackbackground)
            {
                using (Brush brush = new SolidBrush(textColor))
                {
                    graphics.FillRectangle(brush, new RectangleF(0, 0, blockWidth, blockHeight));
                }
            }
            else
            {
                if (!label.transparent)
                {
                    using (Brush brush = new SolidBrush(backColor))
                    {
                        graphics.FillRectangle(brush, new RectangleF(0, 0, blockWidth, blockHeight));
                    }
                }
            }
            // The second pass repeats the spacing rules of the height pass, so every line lands
            // where its height was counted.
            offsetY = 0.0f;
            for (int lineIndex = 0; lineIndex < drawLines.Length; lineIndex++)
            {
                string line = drawLines[lineIndex];
                if (line.Length != 0)
                {
                    SizeF size = graphics.MeasureString(line, font, 0, stringFormat);
                    float lineWidth = size.Width;
                    float lineHeight = size.Height;
                    if (lineIndex == 0)
                    {
                        offsetY = 0.0f;
                    }
                    else
                    {
                        if (label.linegapindex == 0)
                        {
                            offsetY = offsetY + lineHeight;
                        }
                        else
                        {
                            if (label.linegapindex == 1)
                            {
                                offsetY = offsetY + (lineHeight * 1.5f);
                            }
                            else
                            {
                                if (label.linegapindex == 2)
                                {
                                    offsetY = offsetY + (lineHeight * 2);
                                }
                                else
                                {
                                    if (label.linegapindex == 3)
                                    {
                                        offsetY = (offsetY + lineHeight) + lineGap;
                                    }
                                }
                            }
                        }
                    }
                    PointF linePosition;
                    // Alignment is taken within blockWidth. Example: with a 200-pixel block and a
                    // 120-pixel line, align 1 starts the line at x = 40, and any value other than
                    // 0 or 1 starts it at x = 80.
                    if (label.texttextalign == 0)
                    {
                        linePosition = new PointF(0, offsetY);
                    }
                    else
                    {
                        if (label.texttextalign == 1)
                        {
                            linePosition = new PointF((blockWidth - lineWidth) / 2, offsetY);
                        }
                        else
                        {
                            linePosition = new PointF(blockWidth - lineWidth, offsetY);
                        }
                    }
                    // texttextvalign 1 shifts every line up by half the block height and 2 by the
                    // full height, so the position marks the middle or the bottom of the text.
                    if (label.texttextvalign == 1)
                    {
                        linePosition.Y += -blockHeight / 2.0f;
                    }
                    if (label.texttextvalign == 2)
                    {
                        linePosition.Y += -blockHeight;
                    }
                    if (label.blackbackground)
                    {
                        DrawSpacedLabelText(label, scale, graphics, drawLines[lineIndex], font, linePosition, backColor, charGap);
                    }
                    else
                    {
                        DrawSpacedLabelText(label, scale, graphics, drawLines[lineIndex], font, linePosition, textColor, charGap);
                    }
                }
            }
            // ResetTransform after the undo steps leaves the surface with the identity transform,
            // which also discards any transform it had before this call.
            graphics.ScaleTransform(1 / label.charHZoom, 1);
            graphics.TranslateTransform(-position.X, -position.Y);
            graphics.ResetTransform();
            // The font is disposed here because this method created it, whether directly, as the
            // fallback, or in the shrink loop.
            font.Dispose();
        }
    }
}
