/*
 * Draws one label cell of a sheet onto a supplied Graphics and, while doing so, builds the printer
 * command text for every RFID object on that label. The cell origin comes from the column and row
 * index and the label geometry in millimetres, converted to pixels at DpiX/25.4. Each object is
 * routed by the prefix of its ObjectName: visible kinds go to drawing helpers or are drawn inline,
 * and RFID kinds are turned into a hex payload that is then wrapped in commands. Which commands
 * are used depends first on the printer interface (encoder type 0) or on the encoder type (1, 2,
 * 3). Two local flags make some header commands appear once per call, and encoder types 1 and 2
 * write HFstartblock and DataAlignment back into the object.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Text;

namespace LabelPrinter
{
	public partial class PrintUtility
	{
		/// <summary>
		/// Returns all RFID commands built for this cell joined in object order, or an empty string
		/// when no RFID object produced any. When a hex-typed RFID value fails the hex check, it
		/// instead returns a string-table message at once. Objects before it in the list are
		/// already drawn, and nothing after it is drawn or encoded.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string BuildPrintCommands(List<LabelObject> storecontent, int colindex, int rowindex, Graphics whiteBoardGraphics, ZMPrinter SelectedZMPrinter, ZMLabel SelectedZMLabel, bool enableRFIDprint)
		{
			// Orientation code chooses the corner the cell grid is counted from. 0 keeps the
			// natural order, 1 mirrors columns, 2 mirrors rows and 3 mirrors both.
			int printLabelorientation = 0;
			// Horizontal cell origin in millimetres: left offset plus page left edge plus one
			// label-and-gap pitch per column. Example: leftoffset 2, pageleftedges 1, labelwidth
			// 40, labelcolumngap 3, colindex 2 gives 3 + 43 × 2 = 89 mm.
			float num = (float)(SelectedZMLabel.leftoffset + SelectedZMLabel.pageleftedges) + (SelectedZMLabel.labelwidth + SelectedZMLabel.labelcolumngap) * (float)colindex;
			// Vertical cell origin in millimetres: top offset plus one label-and-gap pitch per
			// row. There is no page-edge term on this axis.
			float num2 = SelectedZMLabel.topoffset + (SelectedZMLabel.labelheight + SelectedZMLabel.labelrowgap) * (float)rowindex;
			if (printLabelorientation != 0)
			{
				if (printLabelorientation == 1)
				{
					// Mirrored column count. With labelcolumnnum 3, colindex 0 lands in slot 2 and
					// colindex 2 lands in slot 0.
					num = (float)(SelectedZMLabel.leftoffset + SelectedZMLabel.pageleftedges) + (SelectedZMLabel.labelwidth + SelectedZMLabel.labelcolumngap) * (float)(SelectedZMLabel.labelcolumnnum - colindex - 1);
					num2 = SelectedZMLabel.topoffset + (SelectedZMLabel.labelheight + SelectedZMLabel.labelrowgap) * (float)rowindex;
				}
				else if (printLabelorientation == 2)
				{
					num = (float)(SelectedZMLabel.leftoffset + SelectedZMLabel.pageleftedges) + (SelectedZMLabel.labelwidth + SelectedZMLabel.labelcolumngap) * (float)colindex;
					// Mirrored row count, the same formula applied to labelrownum and rowindex.
					num2 = SelectedZMLabel.topoffset + (SelectedZMLabel.labelheight + SelectedZMLabel.labelrowgap) * (float)(SelectedZMLabel.labelrownum - rowindex - 1);
				}
				else if (printLabelorientation == 3)
				{
					// Both axes mirrored, so index (0,0) lands in the last column of the last row.
					num = (float)(SelectedZMLabel.leftoffset + SelectedZMLabel.pageleftedges) + (SelectedZMLabel.labelwidth + SelectedZMLabel.labelcolumngap) * (float)(SelectedZMLabel.labelcolumnnum - colindex - 1);
					num2 = SelectedZMLabel.topoffset + (SelectedZMLabel.labelheight + SelectedZMLabel.labelrowgap) * (float)(SelectedZMLabel.labelrownum - rowindex - 1);
				}
			}
			// Millimetres become pixels as mm × dpi / 25.4, with +0.5 and the int cast rounding to
			// nearest. The vertical value also uses DpiX, as every conversion in this method does.
			// Example: 89 mm at 96 dpi gives 336.38 + 0.5, cast to 336.
			Point point = new Point((int)(num * (float)whiteBoardGraphics.DpiX / 25.4f + 0.5f), (int)(num2 * (float)whiteBoardGraphics.DpiX / 25.4f + 0.5f));
			// Accumulates the RFID command text of every object in the loop. This is the value
			// returned at the end.
			string text = "";
			// Running sequence number placed in each split block-write command of encoder types 1,
			// 2 and 3. It starts at 1 and is shared across all RFID objects of this call, so
			// numbering continues from one object to the next.
			int num3 = 1;
			// Label size in printer dots rather than screen pixels, rounded the same way. Example:
			// 40 mm at printerdpi 203 gives 319.69 + 0.5, cast to 320.
			int num4 = (int)(SelectedZMLabel.labelwidth * (float)SelectedZMPrinter.printerdpi / 25.4f + 0.5f);
			int num5 = (int)(SelectedZMLabel.labelheight * (float)SelectedZMPrinter.printerdpi / 25.4f + 0.5f);
			// The clip starts at the cell origin and has the label's size, so every drawing call
			// that follows is cut to this cell. The clip stays set on the Graphics after the
			// method returns.
			Region clip = new Region(new Rectangle(point, new Size(num4, num5)));
			whiteBoardGraphics.Clip = clip;
			clip.Dispose();
			// Set after the GBGM interface header is emitted, so that header appears only once per
			// call even with several RFID objects.
			bool flag = false;
			// Set after the encoder header is emitted. It is shared by encoder types 1, 2 and 3,
			// so only the first such object's encoder type, retry count, power and verify setting
			// reach the command text.
			bool flag2 = false;
			// Objects are handled in list order. That order fixes both the drawing stacking (later
			// objects paint over earlier ones) and the order of RFID commands in the result.
			for (int i = 0; i < storecontent.Count; i++)
			{
				// Objects flagged disallowprint are neither drawn nor encoded.
				if (!storecontent[i].disallowprint)
				{
					// The object kind is chosen by testing ObjectName against string-table
					// prefixes in a fixed order. The first prefix that matches decides the branch,
					// and a name that matches none is skipped.
					if (storecontent[i].ObjectName.StartsWith(StringTable.StringTable.Get(22478)))
					{
						// Barcode drawing is delegated with the cell origin and scale 1. The whole
						// list is passed along with the current object.
						DrawBarcodeLabel(whiteBoardGraphics, point, storecontent, storecontent[i], 1f);
					}
					else if (storecontent[i].ObjectName.StartsWith(StringTable.StringTable.Get(22496)))
					{
						// texttype 0 and 2 go to DrawLabelObject and texttype 1 goes to DrawLabel.
						// Any other value draws nothing for this object.
						if (storecontent[i].texttype == 0)
						{
							DrawLabelObject(whiteBoardGraphics, point, storecontent, storecontent[i], 1f);
						}
						else if (storecontent[i].texttype == 1)
						{
							DrawLabel(whiteBoardGraphics, point, storecontent, storecontent[i], 1f);
						}
						else if (storecontent[i].texttype == 2)
						{
							DrawLabelObject(whiteBoardGraphics, point, storecontent, storecontent[i], 1f);
						}
					}
					else if (storecontent[i].ObjectName.StartsWith(StringTable.StringTable.Get(22308)))
					{
						// A line with no colour set (Color.Empty) is drawn in black.
						Color color = storecontent[i].lineColor;
						if (color == Color.Empty)
						{
							color = Color.Black;
						}
						// Line end points are offsets in millimetres from the cell origin,
						// converted at DpiX/25.4 and kept as floats without rounding. Example:
						// startXposition 10 at 96 dpi adds 37.8 px to point.X.
						PointF pointF = new PointF((float)point.X + (float)storecontent[i].startXposition * (float)whiteBoardGraphics.DpiX / 25.4f, (float)point.Y + (float)storecontent[i].startYposition * (float)whiteBoardGraphics.DpiX / 25.4f);
						PointF pointF2 = new PointF((float)point.X + (float)storecontent[i].endXposition * (float)whiteBoardGraphics.DpiX / 25.4f, (float)point.Y + (float)storecontent[i].endYposition * (float)whiteBoardGraphics.DpiX / 25.4f);
						// Pen width is also given in millimetres and converted the same way. The
						// using block disposes the pen after the single DrawLine.
						using (Pen pen = new Pen(color, (float)storecontent[i].lineWidth * (float)whiteBoardGraphics.DpiX / 25.4f))
						{
							// Dash codes 0 to 4 map to Solid, Dash, DashDot, DashDotDot and Dot.
							// Any other code keeps the pen's default Solid style.
							if (storecontent[i].lineDashStyle == 0)
							{
								pen.DashStyle = DashStyle.Solid;
							}
							else if (storecontent[i].lineDashStyle == 1)
							{
								pen.DashStyle = DashStyle.Dash;
							}
							else if (storecontent[i].lineDashStyle == 2)
							{
								pen.DashStyle = DashStyle.DashDot;
							}
							else if (storecontent[i].lineDashStyle == 3)
							{
								pen.DashStyle = DashStyle.DashDotDot;
							}
							else if (storecontent[i].lineDashStyle == 4)
							{
								pen.DashStyle = DashStyle.Dot;
							}
							// The line is clipped by the cell region set earlier.
							whiteBoardGraphics.DrawLine(pen, pointF, pointF2);
						}
					}
					else if (storecontent[i].ObjectName.StartsWith(StringTable.StringTable.Get(22320)))
					{
						// All four corners are converted from millimetres to pixels relative to
						// the cell origin, keeping float precision.
						float num6 = (float)point.X + (float)storecontent[i].startXposition * (float)whiteBoardGraphics.DpiX / 25.4f;
						float num7 = (float)point.Y + (float)storecontent[i].startYposition * (float)whiteBoardGraphics.DpiX / 25.4f;
						float num8 = (float)point.X + (float)storecontent[i].endXposition * (float)whiteBoardGraphics.DpiX / 25.4f;
						float num9 = (float)point.Y + (float)storecontent[i].endYposition * (float)whiteBoardGraphics.DpiX / 25.4f;
						// The outline width is converted here. It is used only for unfilled
						// shapes.
						float num10 = (float)storecontent[i].lineWidth * (float)whiteBoardGraphics.DpiX / 25.4f;
						// The swaps below order the corners so left ≤ right and top ≤ bottom. This
						// makes a shape defined from any corner produce the same non-negative
						// rectangle for FromLTRB and the Draw calls.
						if (num6 > num8)
						{
							float num11 = num6;
							num6 = num8;
							num8 = num11;
						}
						if (num7 > num9)
						{
							float num12 = num7;
							num7 = num9;
							num9 = num12;
						}
						RectangleF rectangleF = RectangleF.FromLTRB(num6, num7, num8, num9);
						// Unlike the line branch, any dash code other than 0 to 3 falls through to
						// Dot here, including 4.
						DashStyle dashStyle;
						if (storecontent[i].lineDashStyle == 0)
						{
							dashStyle = DashStyle.Solid;
						}
						else if (storecontent[i].lineDashStyle == 1)
						{
							dashStyle = DashStyle.Dash;
						}
						else if (storecontent[i].lineDashStyle == 2)
						{
							dashStyle = DashStyle.DashDot;
						}
						else if (storecontent[i].lineDashStyle == 3)
						{
							dashStyle = DashStyle.DashDotDot;
						}
						else
						{
							dashStyle = DashStyle.Dot;
						}
						// A rectangle with no colour set is drawn in black, both for fill and for
						// outline.
						Color color2 = storecontent[i].lineColor;
						if (color2 == Color.Empty)
						{
							color2 = Color.Black;
						}
						// Filled shapes use the colour only and ignore dash style and line width.
						// rectangleclass 0 is a plain rectangle, 1 a rounded rectangle, and any
						// other value an ellipse.
						if (storecontent[i].fillRectangle)
						{
							if (storecontent[i].rectangleclass == 0)
							{
								using (SolidBrush solidBrush = new SolidBrush(color2))
								{
									whiteBoardGraphics.FillRectangle(solidBrush, rectangleF);
								}
							}
							else if (storecontent[i].rectangleclass == 1)
							{
								// Corner radius is converted from millimetres to whole pixels,
								// rounded to nearest, for the rounded-rectangle helper.
								int cornerWidth = (int)((float)storecontent[i].cornerRadius * (float)whiteBoardGraphics.DpiX / 25.4f + 0.5f);
								using (SolidBrush solidBrush2 = new SolidBrush(color2))
								{
									FillRoundedRectangle(whiteBoardGraphics, solidBrush2, rectangleF, cornerWidth);
								}
							}
							else
							{
								using (SolidBrush solidBrush3 = new SolidBrush(color2))
								{
									whiteBoardGraphics.FillEllipse(solidBrush3, rectangleF);
								}
							}
						}
						else if (storecontent[i].rectangleclass == 0)
						{
							using (Pen pen2 = new Pen(color2, num10))
							{
								pen2.DashStyle = dashStyle;
								// The outline size is the corner span plus one pixel in each
								// direction. A shape from x = 10 to x = 20 is therefore drawn 11
								// px wide.
								whiteBoardGraphics.DrawRectangle(pen2, num6, num7, num8 - num6 + 1f, num9 - num7 + 1f);
							}
						}
						else if (storecontent[i].rectangleclass == 1)
						{
							// Same radius conversion as the filled case, here used by the outlined
							// rounded rectangle.
							int cornerWidth2 = (int)((float)storecontent[i].cornerRadius * (float)whiteBoardGraphics.DpiX / 25.4f + 0.5f);
							using (Pen pen3 = new Pen(color2, num10))
							{
								pen3.DashStyle = dashStyle;
								DrawRoundedRectangle(whiteBoardGraphics, pen3, rectangleF, cornerWidth2);
							}
						}
						else
						{
							// Any rectangleclass other than 0 or 1 is outlined as the ellipse
							// inscribed in the normalised rectangle.
							using (Pen pen4 = new Pen(color2, num10))
							{
								pen4.DashStyle = dashStyle;
								whiteBoardGraphics.DrawEllipse(pen4, rectangleF);
							}
						}
					}
					else if (storecontent[i].ObjectName.StartsWith(StringTable.StringTable.Get(22342)))
					{
						// Image drawing gets the cell origin and the Graphics' horizontal
						// resolution, with scale 1.
						DrawImageObject(whiteBoardGraphics, point, storecontent[i], whiteBoardGraphics.DpiX, 1f);
					}
					else if (storecontent[i].ObjectName.StartsWith(StringTable.StringTable.Get(22776)) && !storecontent[i].ReadIDOnly)
					{
						// Compared against 1 below to choose between one write command and a run
						// of four-block write commands.
						int num13 = 1;
						// Only RFID objects not flagged ReadIDOnly reach this point. Data comes
						// first from the linked sources in datachild_IDs and Variables, then falls
						// back to objectdata. When both are empty the object is skipped and adds
						// no command at all.
						string text2 = GetDataFromSource(storecontent, storecontent[i].datachild_IDs, storecontent[i].Variables);
						if (string.IsNullOrEmpty(text2))
						{
							text2 = storecontent[i].objectdata;
							if (string.IsNullOrEmpty(text2))
							{
								continue;
							}
						}
						// Trimming happens before encoding, so every length derived below counts
						// the trimmed text.
						text2 = text2.Trim();
						// text3 becomes the hex payload. num14 is the length value written into
						// the write command, and its unit depends on the branch. The encoder-type
						// steps below recompute it from the padded payload.
						string text3 = "";
						int num14 = 0;
						// Block-based field for the first interface group. Example: RFIDDatablock
						// 1 gives 1 × 2 + 1 = 3.
						int num15 = storecontent[i].RFIDDatablock * 2 + 1;
						// Stays 0 and is written as is into the write command of the first
						// interface group.
						int randomIndex = 0;
						// Data type 0 hex-encodes the text with ASCII, UTF-8 or a named encoding.
						// Any other RFIDTextencoding value leaves the payload empty. num14 is the
						// character count here, e.g. "AB12" gives 4.
						if (storecontent[i].RFIDDatatype == 0)
						{
							if (storecontent[i].RFIDTextencoding == 0)
							{
								text3 = ToHexString(text2, Encoding.ASCII);
							}
							else if (storecontent[i].RFIDTextencoding == 1)
							{
								text3 = ToHexString(text2, Encoding.UTF8);
							}
							else if (storecontent[i].RFIDTextencoding == 2)
							{
								text3 = ToHexString(text2, Encoding.GetEncoding(StringTable.StringTable.Get(28158)));
							}
							num14 = text2.Length;
						}
						else if (storecontent[i].RFIDDatatype == 1)
						{
							// Data type 1 expects the text to already be hex. On a failed check
							// the method returns a string-table message, discarding any commands
							// built so far for earlier objects.
							if (!CommonClass.IsHexadecimal(text2))
							{
								return StringTable.StringTable.Get(27872);
							}
							// An even number of hex digits is used unchanged, and num14 counts
							// bytes. Example: "A1B2" gives 2.
							if (text2.Length % 2 == 0)
							{
								text3 = text2;
								num14 = text2.Length / 2;
							}
							else
							{
								// An odd number of hex digits gets one pad character: alignment 0
								// and 2 append and 1 and 3 prepend, using one of two string-table
								// characters. An alignment outside 0 to 3 leaves the payload
								// empty.
								if (storecontent[i].DataAlignment == 0)
								{
									text3 = text2 + StringTable.StringTable.Get(1918);
								}
								else if (storecontent[i].DataAlignment == 1)
								{
									text3 = StringTable.StringTable.Get(1918) + text2;
								}
								else if (storecontent[i].DataAlignment == 2)
								{
									text3 = text2 + StringTable.StringTable.Get(5084);
								}
								else if (storecontent[i].DataAlignment == 3)
								{
									text3 = StringTable.StringTable.Get(5084) + text2;
								}
								// Byte count after padding. Example: 5 hex digits gives (5 + 1) /
								// 2 = 3.
								num14 = (text2.Length + 1) / 2;
							}
						}
						else if (storecontent[i].RFIDDatatype == 2)
						{
							// Data type 2 builds a record from one or more parts. text4 is the
							// leading header chosen by encoder type: 1 and 2 each have their own,
							// and all others share the default.
							string text4 = StringTable.StringTable.Get(28174);
							if (storecontent[i].RFIDEncodertype == 1)
							{
								text4 = StringTable.StringTable.Get(3736);
							}
							else if (storecontent[i].RFIDEncodertype == 2)
							{
								text4 = StringTable.StringTable.Get(28202);
							}
							string text5 = "";
							string text6 = StringTable.StringTable.Get(28218);
							// Splitting with StringSplitOptions.None keeps empty parts, so
							// adjacent separators produce an empty part, which is still turned
							// into a record entry.
							string[] array = text2.Split(new string[]
							{
								StringTable.StringTable.Get(28226)
							}, StringSplitOptions.None);
							// For a single part, the recognised prefix sets the type string text7
							// and a fixed count of leading characters (11, 12, 7 or 8) is cut off.
							// The rest is hex-encoded. A part matching no prefix keeps the default
							// type and an empty body.
							if (array.Length == 1)
							{
								string text7 = StringTable.StringTable.Get(3736);
								string text8 = "";
								if (array[0].StartsWith(StringTable.StringTable.Get(28238)))
								{
									text7 = StringTable.StringTable.Get(3644);
									text8 = array[0].Substring(11, array[0].Length - 11);
									text8 = ToHexByEncoding(text8, StringTable.StringTable.Get(28264));
								}
								else if (array[0].StartsWith(StringTable.StringTable.Get(28278)))
								{
									text7 = StringTable.StringTable.Get(3690);
									text8 = array[0].Substring(12, array[0].Length - 12);
									text8 = ToHexByEncoding(text8, StringTable.StringTable.Get(28264));
								}
								else if (array[0].StartsWith(StringTable.StringTable.Get(28306)))
								{
									text7 = StringTable.StringTable.Get(3736);
									text8 = array[0].Substring(7, array[0].Length - 7);
									text8 = ToHexByEncoding(text8, StringTable.StringTable.Get(28264));
								}
								else if (array[0].StartsWith(StringTable.StringTable.Get(28324)))
								{
									text7 = StringTable.StringTable.Get(3782);
									text8 = array[0].Substring(8, array[0].Length - 8);
									text8 = ToHexByEncoding(text8, StringTable.StringTable.Get(28264));
								}
								// Entry length is the body's byte count plus one. Example: 10 hex
								// digits give 10 / 2 + 1 = 6, formatted with the table's number
								// format.
								int num16 = text8.Length / 2 + 1;
								text5 = StringTable.StringTable.Get(28344) + num16.ToString(StringTable.StringTable.Get(23158)) + StringTable.StringTable.Get(5756) + text7 + text8;
							}
							else if (array.Length >= 2)
							{
								text5 = "";
								for (int j = 0; j < array.Length; j++)
								{
									string text9 = StringTable.StringTable.Get(3736);
									string text10 = "";
									if (array[j].StartsWith(StringTable.StringTable.Get(28238)))
									{
										text9 = StringTable.StringTable.Get(3644);
										text10 = array[j].Substring(11, array[j].Length - 11);
										text10 = ToHexByEncoding(text10, StringTable.StringTable.Get(28264));
									}
									else if (array[j].StartsWith(StringTable.StringTable.Get(28278)))
									{
										text9 = StringTable.StringTable.Get(3690);
										text10 = array[j].Substring(12, array[j].Length - 12);
										text10 = ToHexByEncoding(text10, StringTable.StringTable.Get(28264));
									}
									else if (array[j].StartsWith(StringTable.StringTable.Get(28306)))
									{
										text9 = StringTable.StringTable.Get(3736);
										text10 = array[j].Substring(7, array[j].Length - 7);
										text10 = ToHexByEncoding(text10, StringTable.StringTable.Get(28264));
									}
									else if (array[j].StartsWith(StringTable.StringTable.Get(28324)))
									{
										text9 = StringTable.StringTable.Get(3782);
										text10 = array[j].Substring(8, array[j].Length - 8);
										text10 = ToHexByEncoding(text10, StringTable.StringTable.Get(28264));
									}
									// Per-entry length as in the single-part case: body bytes plus
									// one.
									int num17 = text10.Length / 2 + 1;
									if (j == 0)
									{
										text5 = text5 + StringTable.StringTable.Get(28356) + num17.ToString(StringTable.StringTable.Get(23158)) + StringTable.StringTable.Get(5756) + text9 + text10;
									}
									else if (j == array.Length - 1)
									{
										text5 = text5 + StringTable.StringTable.Get(28368) + num17.ToString(StringTable.StringTable.Get(23158)) + StringTable.StringTable.Get(5756) + text9 + text10;
									}
									else
									{
										text5 = text5 + StringTable.StringTable.Get(18482) + num17.ToString(StringTable.StringTable.Get(23158)) + StringTable.StringTable.Get(5756) + text9 + text10;
									}
								}
							}
							// Total record length in bytes, taken as half the character length of
							// the assembled entries. It is written between the header and the
							// entries, and text6 closes the record.
							int num18 = text5.Length / 2;
							text3 = text4 + num18.ToString(StringTable.StringTable.Get(23158)) + text5 + text6;
						}
						else if (storecontent[i].RFIDDatatype == 3)
						{
							// Data type 3 hex-encodes the text with one of three named encodings
							// chosen by RFIDTextencoding. Values other than 0 and 1 use the third
							// encoding.
							string text11 = "";
							if (storecontent[i].RFIDTextencoding == 0)
							{
								text11 = ToHexByEncoding(text2, StringTable.StringTable.Get(28380));
							}
							else if (storecontent[i].RFIDTextencoding == 1)
							{
								text11 = ToHexByEncoding(text2, StringTable.StringTable.Get(28264));
							}
							else
							{
								text11 = ToHexByEncoding(text2, StringTable.StringTable.Get(28394));
							}
							int num19 = 0;
							int num20 = 0;
							// num21 is the payload byte count. It picks one of three length forms:
							// below 248, above 248, or exactly 248.
							int num21 = text11.Length / 2;
							// Short form: num20 = bytes + 3 and num19 = num20 + 4. Example: 10
							// bytes give 13 and 17. Encodings 0 and 1 build the same string, and
							// any other encoding uses a different marker before the payload.
							if (num21 < 248)
							{
								num20 = num21 + 3;
								num19 = num20 + 4;
								if (storecontent[i].RFIDTextencoding == 0)
								{
									text3 = StringTable.StringTable.Get(3736) + num19.ToString(StringTable.StringTable.Get(23158)) + StringTable.StringTable.Get(28344) + num20.ToString(StringTable.StringTable.Get(23158)) + StringTable.StringTable.Get(28410) + text11 + StringTable.StringTable.Get(28218);
								}
								else if (storecontent[i].RFIDTextencoding == 1)
								{
									text3 = StringTable.StringTable.Get(3736) + num19.ToString(StringTable.StringTable.Get(23158)) + StringTable.StringTable.Get(28344) + num20.ToString(StringTable.StringTable.Get(23158)) + StringTable.StringTable.Get(28410) + text11 + StringTable.StringTable.Get(28218);
								}
								else
								{
									text3 = StringTable.StringTable.Get(3736) + num19.ToString(StringTable.StringTable.Get(23158)) + StringTable.StringTable.Get(28344) + num20.ToString(StringTable.StringTable.Get(23158)) + StringTable.StringTable.Get(28430) + text11 + StringTable.StringTable.Get(28218);
								}
							}
							else if (num21 > 248)
							{
								num20 = num21 + 3;
								num19 = num20 + 7;
								if (storecontent[i].RFIDTextencoding == 0)
								{
									text3 = StringTable.StringTable.Get(28450) + num19.ToString(StringTable.StringTable.Get(28462)) + StringTable.StringTable.Get(28470) + num20.ToString(StringTable.StringTable.Get(28462)) + StringTable.StringTable.Get(28410) + text11 + StringTable.StringTable.Get(28218);
								}
								else if (storecontent[i].RFIDTextencoding == 1)
								{
									text3 = StringTable.StringTable.Get(28450) + num19.ToString(StringTable.StringTable.Get(28462)) + StringTable.StringTable.Get(28470) + num20.ToString(StringTable.StringTable.Get(28462)) + StringTable.StringTable.Get(28410) + text11 + StringTable.StringTable.Get(28218);
								}
								else
								{
									text3 = StringTable.StringTable.Get(28450) + num19.ToString(StringTable.StringTable.Get(28462)) + StringTable.StringTable.Get(28470) + num20.ToString(StringTable.StringTable.Get(28462)) + StringTable.StringTable.Get(28430) + text11 + StringTable.StringTable.Get(28218);
								}
							}
							else
							{
								// Exactly 248 bytes uses a third header that writes only num20
								// (251). num19 is computed but not placed in the string.
								num20 = num21 + 3;
								num19 = num20 + 4;
								if (storecontent[i].RFIDTextencoding == 0)
								{
									text3 = StringTable.StringTable.Get(28490) + num20.ToString(StringTable.StringTable.Get(23158)) + StringTable.StringTable.Get(28410) + text11 + StringTable.StringTable.Get(28218);
								}
								else if (storecontent[i].RFIDTextencoding == 1)
								{
									text3 = StringTable.StringTable.Get(28490) + num20.ToString(StringTable.StringTable.Get(23158)) + StringTable.StringTable.Get(28410) + text11 + StringTable.StringTable.Get(28218);
								}
								else
								{
									text3 = StringTable.StringTable.Get(28490) + num20.ToString(StringTable.StringTable.Get(23158)) + StringTable.StringTable.Get(28430) + text11 + StringTable.StringTable.Get(28218);
								}
							}
							// Encoder type 2 puts an extra string-table prefix before the whole
							// record.
							if (storecontent[i].RFIDEncodertype == 2)
							{
								text3 = StringTable.StringTable.Get(26988) + text3;
							}
						}
						else if (storecontent[i].RFIDDatatype == 4)
						{
							string text12 = "";
							// The length written into the record is that of the trimmed text
							// before the prefix is added. num22 is the prefixed character count
							// plus 3, a character count rather than an encoded byte count.
							int length = text2.Length;
							text2 = StringTable.StringTable.Get(28518) + text2;
							int num22 = text2.Length + 3;
							// Same three-way encoding choice as data type 3, applied to the
							// prefixed text.
							if (storecontent[i].RFIDTextencoding == 0)
							{
								text12 = ToHexByEncoding(text2, StringTable.StringTable.Get(28380));
							}
							else if (storecontent[i].RFIDTextencoding == 1)
							{
								text12 = ToHexByEncoding(text2, StringTable.StringTable.Get(28264));
							}
							else
							{
								text12 = ToHexByEncoding(text2, StringTable.StringTable.Get(28394));
							}
							text3 = StringTable.StringTable.Get(3736) + num22.ToString(StringTable.StringTable.Get(23158)) + StringTable.StringTable.Get(28552) + length.ToString(StringTable.StringTable.Get(23158)) + text12 + StringTable.StringTable.Get(28218);
							if (storecontent[i].RFIDEncodertype == 2)
							{
								// Encoder type 2 again gets the extra leading prefix.
								text3 = StringTable.StringTable.Get(26988) + text3;
							}
						}
						else if (storecontent[i].RFIDDatatype == 5)
						{
							string text13 = "";
							string text14 = "";
							// Data type 5 splits with RemoveEmptyEntries. Exactly two parts are
							// joined with a fixed three-byte sequence decoded through the system
							// default encoding. Any other count keeps only the first part.
							string[] array2 = text2.Split(new string[]
							{
								StringTable.StringTable.Get(28564)
							}, StringSplitOptions.RemoveEmptyEntries);
							if (array2.Length == 2)
							{
								text13 = array2[0] + Encoding.Default.GetString(new byte[]
								{
									82,
									21,
									37
								}) + array2[1];
							}
							else
							{
								text13 = array2[0];
							}
							// The joined text is hex-encoded with the first named encoding and
							// wrapped between a string-table header and the closing string.
							text14 = ToHexByEncoding(text13, StringTable.StringTable.Get(28380));
							text3 = StringTable.StringTable.Get(28576) + text14 + StringTable.StringTable.Get(28218);
						}
						// Encoder type 0 pads the payload to a whole number of units and uses it
						// with the printer-interface command sets below. Encoder types 1, 2 and 3
						// have their own branches, and any other type emits nothing for this
						// object.
						if (storecontent[i].RFIDEncodertype == 0)
						{
							if (storecontent[i].Datalengthdoublewords)
							{
								// With Datalengthdoublewords the payload is padded to a multiple
								// of 8 hex characters and num14 becomes its byte count. Example:
								// 10 characters give 2 units, 6 pad characters and num14 = 8.
								int num23 = Convert.ToInt32(Math.Ceiling((double)((float)text3.Length / 8f)));
								int num24 = num23 * 8 - text3.Length;
								if (num24 > 0)
								{
									// One pad character per pass, appended or prepended by
									// DataAlignment as for odd hex input. An alignment outside 0
									// to 3 adds nothing, yet num14 still counts the padded length.
									for (int k = 0; k < num24; k++)
									{
										if (storecontent[i].DataAlignment == 0)
										{
											text3 += StringTable.StringTable.Get(1918);
										}
										else if (storecontent[i].DataAlignment == 1)
										{
											text3 = StringTable.StringTable.Get(1918) + text3;
										}
										else if (storecontent[i].DataAlignment == 2)
										{
											text3 += StringTable.StringTable.Get(5084);
										}
										else if (storecontent[i].DataAlignment == 3)
										{
											text3 = StringTable.StringTable.Get(5084) + text3;
										}
									}
								}
								num14 = num23 * 4;
							}
							else
							{
								// Otherwise the payload is padded to a multiple of 4 hex
								// characters. Example: 10 characters give 3 units, 2 pad
								// characters and num14 = 6 bytes.
								int num25 = Convert.ToInt32(Math.Ceiling((double)((float)text3.Length / 4f)));
								int num26 = num25 * 4 - text3.Length;
								if (num26 > 0)
								{
									for (int l = 0; l < num26; l++)
									{
										if (storecontent[i].DataAlignment == 0)
										{
											text3 += StringTable.StringTable.Get(1918);
										}
										else if (storecontent[i].DataAlignment == 1)
										{
											text3 = StringTable.StringTable.Get(1918) + text3;
										}
										else if (storecontent[i].DataAlignment == 2)
										{
											text3 += StringTable.StringTable.Get(5084);
										}
										else if (storecontent[i].DataAlignment == 3)
										{
											text3 = StringTable.StringTable.Get(5084) + text3;
										}
									}
								}
								num14 = num25 * 2;
							}
							// The three passwords are read once and reused by every command below.
							string rfidaccessnewpwd = storecontent[i].RFIDaccessnewpwd;
							string rfidaccessoldpwd = storecontent[i].RFIDaccessoldpwd;
							string rfidkillpwd = storecontent[i].RFIDkillpwd;
							// First interface group. Commands go in this order: retry count,
							// per-area steps that use the old password, the data write, the
							// optional kill password, then per-area steps that use the new
							// password. Control codes 5 and 6 therefore add one step before and
							// one after the write.
							if (SelectedZMPrinter.printerinterface == PrinterStyle.RFID_DRIVER || SelectedZMPrinter.printerinterface == PrinterStyle.RFID_NET || SelectedZMPrinter.printerinterface == PrinterStyle.RFID_USB || SelectedZMPrinter.printerinterface == PrinterStyle.None || SelectedZMPrinter.printerinterface == PrinterStyle.NET || SelectedZMPrinter.printerinterface == PrinterStyle.USB)
							{
								text += StringTable.StringTable.Get(28600) + storecontent[i].RFIDerrortimes.ToString() + StringTable.StringTable.Get(28042);
								// Codes 2, 5 and 6 emit one old-password command for the EPC area,
								// and code 4 emits another. The user, TID, access-password and
								// kill-password areas below follow the same code scheme with their
								// own strings.
								if (storecontent[i].RFIDepccontrol == 2 || storecontent[i].RFIDepccontrol == 5 || storecontent[i].RFIDepccontrol == 6)
								{
									text = text + StringTable.StringTable.Get(28620) + rfidaccessoldpwd + StringTable.StringTable.Get(28084);
								}
								else if (storecontent[i].RFIDepccontrol == 4)
								{
									text = text + StringTable.StringTable.Get(28638) + rfidaccessoldpwd + StringTable.StringTable.Get(28084);
								}
								if (storecontent[i].RFIDusercontrol == 2 || storecontent[i].RFIDusercontrol == 5 || storecontent[i].RFIDusercontrol == 6)
								{
									text = text + StringTable.StringTable.Get(28656) + rfidaccessoldpwd + StringTable.StringTable.Get(28084);
								}
								else if (storecontent[i].RFIDusercontrol == 4)
								{
									text = text + StringTable.StringTable.Get(28674) + rfidaccessoldpwd + StringTable.StringTable.Get(28084);
								}
								if (storecontent[i].RFIDtidcontrol == 2 || storecontent[i].RFIDtidcontrol == 5 || storecontent[i].RFIDtidcontrol == 6)
								{
									text = text + StringTable.StringTable.Get(28692) + rfidaccessoldpwd + StringTable.StringTable.Get(28084);
								}
								else if (storecontent[i].RFIDtidcontrol == 4)
								{
									text = text + StringTable.StringTable.Get(28710) + rfidaccessoldpwd + StringTable.StringTable.Get(28084);
								}
								if (storecontent[i].RFIDaccesspwdcontrol == 2 || storecontent[i].RFIDaccesspwdcontrol == 5 || storecontent[i].RFIDaccesspwdcontrol == 6)
								{
									text = text + StringTable.StringTable.Get(28728) + rfidaccessoldpwd + StringTable.StringTable.Get(28084);
								}
								else if (storecontent[i].RFIDaccesspwdcontrol == 4)
								{
									text = text + StringTable.StringTable.Get(28746) + rfidaccessoldpwd + StringTable.StringTable.Get(28084);
								}
								if (storecontent[i].RFIDkillpwdcontrol == 2 || storecontent[i].RFIDkillpwdcontrol == 5 || storecontent[i].RFIDkillpwdcontrol == 6)
								{
									text = text + StringTable.StringTable.Get(28764) + rfidaccessoldpwd + StringTable.StringTable.Get(28084);
								}
								else if (storecontent[i].RFIDkillpwdcontrol == 4)
								{
									text = text + StringTable.StringTable.Get(28782) + rfidaccessoldpwd + StringTable.StringTable.Get(28084);
								}
								// The data write carries randomIndex, the byte count num14, the
								// block field num15 and the padded hex payload, followed by the
								// common line terminator.
								text = text + StringTable.StringTable.Get(28800) + randomIndex.ToString() + StringTable.StringTable.Get(28812) + num14.ToString() + StringTable.StringTable.Get(4134) + num15.ToString() + StringTable.StringTable.Get(28822) + text3 + StringTable.StringTable.Get(28084);
								// The kill password is sent only when usekillpwd is set.
								if (storecontent[i].usekillpwd)
								{
									text = text + StringTable.StringTable.Get(28830) + rfidkillpwd + StringTable.StringTable.Get(28084);
								}
								// Codes 1 and 5 emit one new-password command for the EPC area,
								// and codes 3 and 6 emit another. Every later area repeats this
								// pairing, always with the new access password.
								if (storecontent[i].RFIDepccontrol == 1 || storecontent[i].RFIDepccontrol == 5)
								{
									text = text + StringTable.StringTable.Get(28848) + rfidaccessnewpwd + StringTable.StringTable.Get(28084);
								}
								else if (storecontent[i].RFIDepccontrol == 3 || storecontent[i].RFIDepccontrol == 6)
								{
									text = text + StringTable.StringTable.Get(28866) + rfidaccessnewpwd + StringTable.StringTable.Get(28084);
								}
								if (storecontent[i].RFIDusercontrol == 1 || storecontent[i].RFIDusercontrol == 5)
								{
									text = text + StringTable.StringTable.Get(28884) + rfidaccessnewpwd + StringTable.StringTable.Get(28084);
								}
								else if (storecontent[i].RFIDusercontrol == 3 || storecontent[i].RFIDusercontrol == 6)
								{
									text = text + StringTable.StringTable.Get(28902) + rfidaccessnewpwd + StringTable.StringTable.Get(28084);
								}
								if (storecontent[i].RFIDtidcontrol == 1 || storecontent[i].RFIDtidcontrol == 5)
								{
									text = text + StringTable.StringTable.Get(28920) + rfidaccessnewpwd + StringTable.StringTable.Get(28084);
								}
								else if (storecontent[i].RFIDtidcontrol == 3 || storecontent[i].RFIDtidcontrol == 6)
								{
									text = text + StringTable.StringTable.Get(28938) + rfidaccessnewpwd + StringTable.StringTable.Get(28084);
								}
								if (storecontent[i].RFIDaccesspwdcontrol == 1 || storecontent[i].RFIDaccesspwdcontrol == 5)
								{
									text = text + StringTable.StringTable.Get(28956) + rfidaccessnewpwd + StringTable.StringTable.Get(28084);
								}
								else if (storecontent[i].RFIDaccesspwdcontrol == 3 || storecontent[i].RFIDaccesspwdcontrol == 6)
								{
									text = text + StringTable.StringTable.Get(28974) + rfidaccessnewpwd + StringTable.StringTable.Get(28084);
								}
								if (storecontent[i].RFIDkillpwdcontrol == 1 || storecontent[i].RFIDkillpwdcontrol == 5)
								{
									text = text + StringTable.StringTable.Get(28992) + rfidaccessnewpwd + StringTable.StringTable.Get(28084);
								}
								else if (storecontent[i].RFIDkillpwdcontrol == 3 || storecontent[i].RFIDkillpwdcontrol == 6)
								{
									text = text + StringTable.StringTable.Get(29010) + rfidaccessnewpwd + StringTable.StringTable.Get(28084);
								}
							}
							else if (SelectedZMPrinter.printerinterface == PrinterStyle.GBGM_NET || SelectedZMPrinter.printerinterface == PrinterStyle.GBGM_USB)
							{
								// GBGM interfaces get a once-per-call header chosen by GMenable of
								// the first RFID object that reaches this branch. Later objects'
								// GMenable is ignored.
								if (!flag)
								{
									if (storecontent[i].GMenable)
									{
										text += StringTable.StringTable.Get(29028);
									}
									else
									{
										text += StringTable.StringTable.Get(29042);
									}
									flag = true;
								}
								text = text + StringTable.StringTable.Get(28600) + storecontent[i].RFIDerrortimes.ToString() + StringTable.StringTable.Get(28042);
								// Old-password steps run only for an 8-character old password that
								// differs from a fixed string-table value. The comparisons use
								// strict thresholds: above 1 for TID, security and EPC, and above
								// 3 for the four user areas.
								if (rfidaccessoldpwd.Length == 8 && !rfidaccessoldpwd.Equals(StringTable.StringTable.Get(22204)))
								{
									// Code 3 on TID, EPC or security, or code 5 on any user area,
									// first changes the access password from old to new, before
									// the area unlocks and the write.
									if (storecontent[i].RFIDtidcontrol == 3 || storecontent[i].RFIDepccontrol == 3 || storecontent[i].RFIDuser0control == 5 || storecontent[i].RFIDuser1control == 5 || storecontent[i].RFIDuser2control == 5 || storecontent[i].RFIDuser3control == 5 || storecontent[i].RFIDsecuritycontrol == 3)
									{
										text = text + StringTable.StringTable.Get(29056) + rfidaccessoldpwd + StringTable.StringTable.Get(29066) + rfidaccessnewpwd + StringTable.StringTable.Get(28084);
									}
									if (storecontent[i].RFIDtidcontrol > 1)
									{
										text = text + StringTable.StringTable.Get(29076) + rfidaccessoldpwd + StringTable.StringTable.Get(28084);
									}
									if (storecontent[i].RFIDsecuritycontrol > 1)
									{
										text = text + StringTable.StringTable.Get(29098) + rfidaccessoldpwd + StringTable.StringTable.Get(28084);
									}
									if (storecontent[i].RFIDepccontrol > 1)
									{
										text = text + StringTable.StringTable.Get(29120) + rfidaccessoldpwd + StringTable.StringTable.Get(28084);
									}
									if (storecontent[i].RFIDuser0control > 3)
									{
										text = text + StringTable.StringTable.Get(29142) + rfidaccessoldpwd + StringTable.StringTable.Get(28084);
									}
									if (storecontent[i].RFIDuser1control > 3)
									{
										text = text + StringTable.StringTable.Get(29164) + rfidaccessoldpwd + StringTable.StringTable.Get(28084);
									}
									if (storecontent[i].RFIDuser2control > 3)
									{
										text = text + StringTable.StringTable.Get(29186) + rfidaccessoldpwd + StringTable.StringTable.Get(28084);
									}
									if (storecontent[i].RFIDuser3control > 3)
									{
										text = text + StringTable.StringTable.Get(29208) + rfidaccessoldpwd + StringTable.StringTable.Get(28084);
									}
								}
								// Data write with start block, byte count num14, data block and
								// payload. Unlike the GJB branch, it is emitted even when the
								// payload is empty.
								text = text + StringTable.StringTable.Get(29230) + storecontent[i].HFstartblock.ToString() + StringTable.StringTable.Get(4134) + num14.ToString() + StringTable.StringTable.Get(4134) + storecontent[i].RFIDDatablock.ToString() + StringTable.StringTable.Get(29246) + text3 + StringTable.StringTable.Get(28084);
								if (storecontent[i].usekillpwd)
								{
									text = text + StringTable.StringTable.Get(29284) + rfidkillpwd + StringTable.StringTable.Get(28084);
								}
								// After the write, a valid new password is first set, then used
								// for area settings. Code 1 on security, TID or EPC, and user
								// codes 1 to 3, are applied, with the user code itself written
								// into the command.
								if (rfidaccessnewpwd.Length == 8 && !rfidaccessnewpwd.Equals(StringTable.StringTable.Get(22204)))
								{
									text = text + StringTable.StringTable.Get(29056) + rfidaccessoldpwd + StringTable.StringTable.Get(29066) + rfidaccessnewpwd + StringTable.StringTable.Get(28084);
									if (storecontent[i].RFIDsecuritycontrol == 1)
									{
										text = text + StringTable.StringTable.Get(29294) + rfidaccessnewpwd + StringTable.StringTable.Get(28084);
									}
									if (storecontent[i].RFIDtidcontrol == 1)
									{
										text = text + StringTable.StringTable.Get(29316) + rfidaccessnewpwd + StringTable.StringTable.Get(28084);
									}
									if (storecontent[i].RFIDepccontrol == 1)
									{
										text = text + StringTable.StringTable.Get(29338) + rfidaccessnewpwd + StringTable.StringTable.Get(28084);
									}
									if (storecontent[i].RFIDuser0control >= 1 && storecontent[i].RFIDuser0control <= 3)
									{
										text = text + StringTable.StringTable.Get(29360) + storecontent[i].RFIDuser0control.ToString() + StringTable.StringTable.Get(28822) + rfidaccessnewpwd + StringTable.StringTable.Get(28084);
									}
									if (storecontent[i].RFIDuser1control >= 1 && storecontent[i].RFIDuser1control <= 3)
									{
										text = text + StringTable.StringTable.Get(29376) + storecontent[i].RFIDuser1control.ToString() + StringTable.StringTable.Get(28822) + rfidaccessnewpwd + StringTable.StringTable.Get(28084);
									}
									if (storecontent[i].RFIDuser2control >= 1 && storecontent[i].RFIDuser2control <= 3)
									{
										text = text + StringTable.StringTable.Get(29392) + storecontent[i].RFIDuser2control.ToString() + StringTable.StringTable.Get(28822) + rfidaccessnewpwd + StringTable.StringTable.Get(28084);
									}
									if (storecontent[i].RFIDuser3control >= 1 && storecontent[i].RFIDuser3control <= 3)
									{
										text = text + StringTable.StringTable.Get(29408) + storecontent[i].RFIDuser3control.ToString() + StringTable.StringTable.Get(28822) + rfidaccessnewpwd + StringTable.StringTable.Get(28084);
									}
								}
								// Per user area 0 to 3: resetreadpwd emits a fixed reset command.
								// Otherwise a read-password change is sent when the old write
								// password or the new read password differs from the fixed
								// string-table value. A write-password change is tested
								// independently right after.
								if (storecontent[i].RFIDuser0resetreadpwd)
								{
									text += StringTable.StringTable.Get(29424);
								}
								else if (!storecontent[i].RFIDuser0oldwritepwd.Equals(StringTable.StringTable.Get(22204)) || !storecontent[i].RFIDuser0newreadpwd.Equals(StringTable.StringTable.Get(22204)))
								{
									text = text + StringTable.StringTable.Get(29482) + storecontent[i].RFIDuser0oldwritepwd + StringTable.StringTable.Get(29066) + storecontent[i].RFIDuser0newreadpwd + StringTable.StringTable.Get(28084);
								}
								if (!storecontent[i].RFIDuser0oldwritepwd.Equals(StringTable.StringTable.Get(22204)) || !storecontent[i].RFIDuser0newwritepwd.Equals(StringTable.StringTable.Get(22204)))
								{
									text = text + StringTable.StringTable.Get(29496) + storecontent[i].RFIDuser0oldwritepwd + StringTable.StringTable.Get(29066) + storecontent[i].RFIDuser0newwritepwd + StringTable.StringTable.Get(28084);
								}
								if (storecontent[i].RFIDuser1resetreadpwd)
								{
									text += StringTable.StringTable.Get(29510);
								}
								else if (!storecontent[i].RFIDuser1oldwritepwd.Equals(StringTable.StringTable.Get(22204)) || !storecontent[i].RFIDuser1newreadpwd.Equals(StringTable.StringTable.Get(22204)))
								{
									text = text + StringTable.StringTable.Get(29568) + storecontent[i].RFIDuser1oldwritepwd + StringTable.StringTable.Get(29066) + storecontent[i].RFIDuser1newreadpwd + StringTable.StringTable.Get(28084);
								}
								if (!storecontent[i].RFIDuser1oldwritepwd.Equals(StringTable.StringTable.Get(22204)) || !storecontent[i].RFIDuser1newwritepwd.Equals(StringTable.StringTable.Get(22204)))
								{
									text = text + StringTable.StringTable.Get(29582) + storecontent[i].RFIDuser1oldwritepwd + StringTable.StringTable.Get(29066) + storecontent[i].RFIDuser1newwritepwd + StringTable.StringTable.Get(28084);
								}
								if (storecontent[i].RFIDuser2resetreadpwd)
								{
									text += StringTable.StringTable.Get(29596);
								}
								else if (!storecontent[i].RFIDuser2oldwritepwd.Equals(StringTable.StringTable.Get(22204)) || !storecontent[i].RFIDuser2newreadpwd.Equals(StringTable.StringTable.Get(22204)))
								{
									text = text + StringTable.StringTable.Get(29654) + storecontent[i].RFIDuser2oldwritepwd + StringTable.StringTable.Get(29066) + storecontent[i].RFIDuser2newreadpwd + StringTable.StringTable.Get(28084);
								}
								if (!storecontent[i].RFIDuser2oldwritepwd.Equals(StringTable.StringTable.Get(22204)) || !storecontent[i].RFIDuser2newwritepwd.Equals(StringTable.StringTable.Get(22204)))
								{
									text = text + StringTable.StringTable.Get(29668) + storecontent[i].RFIDuser2oldwritepwd + StringTable.StringTable.Get(29066) + storecontent[i].RFIDuser2newwritepwd + StringTable.StringTable.Get(28084);
								}
								if (storecontent[i].RFIDuser3resetreadpwd)
								{
									text += StringTable.StringTable.Get(29682);
								}
								else if (!storecontent[i].RFIDuser3oldwritepwd.Equals(StringTable.StringTable.Get(22204)) || !storecontent[i].RFIDuser3newreadpwd.Equals(StringTable.StringTable.Get(22204)))
								{
									text = text + StringTable.StringTable.Get(29740) + storecontent[i].RFIDuser3oldwritepwd + StringTable.StringTable.Get(29066) + storecontent[i].RFIDuser3newreadpwd + StringTable.StringTable.Get(28084);
								}
								if (!storecontent[i].RFIDuser3oldwritepwd.Equals(StringTable.StringTable.Get(22204)) || !storecontent[i].RFIDuser3newwritepwd.Equals(StringTable.StringTable.Get(22204)))
								{
									text = text + StringTable.StringTable.Get(29754) + storecontent[i].RFIDuser3oldwritepwd + StringTable.StringTable.Get(29066) + storecontent[i].RFIDuser3newwritepwd + StringTable.StringTable.Get(28084);
								}
							}
							else if (SelectedZMPrinter.printerinterface == PrinterStyle.GJB_NET || SelectedZMPrinter.printerinterface == PrinterStyle.GJB_USB)
							{
								text = text + StringTable.StringTable.Get(28600) + storecontent[i].RFIDerrortimes.ToString() + StringTable.StringTable.Get(28042);
								if (rfidaccessoldpwd.Length == 8 && !rfidaccessoldpwd.Equals(StringTable.StringTable.Get(22204)))
								{
									if (storecontent[i].RFIDtidcontrol == 3 || storecontent[i].RFIDepccontrol == 3 || storecontent[i].RFIDuser0control == 5 || storecontent[i].RFIDuser1control == 5 || storecontent[i].RFIDuser2control == 5 || storecontent[i].RFIDuser3control == 5 || storecontent[i].RFIDsecuritycontrol == 3)
									{
										text = text + StringTable.StringTable.Get(29056) + rfidaccessoldpwd + StringTable.StringTable.Get(29066) + rfidaccessnewpwd + StringTable.StringTable.Get(28084);
									}
									if (storecontent[i].RFIDtidcontrol > 1)
									{
										text = text + StringTable.StringTable.Get(29076) + rfidaccessoldpwd + StringTable.StringTable.Get(28084);
									}
									if (storecontent[i].RFIDsecuritycontrol > 1)
									{
										text = text + StringTable.StringTable.Get(29098) + rfidaccessoldpwd + StringTable.StringTable.Get(28084);
									}
									if (storecontent[i].RFIDepccontrol > 1)
									{
										text = text + StringTable.StringTable.Get(29120) + rfidaccessoldpwd + StringTable.StringTable.Get(28084);
									}
									if (storecontent[i].RFIDuser0control > 3)
									{
										text = text + StringTable.StringTable.Get(29142) + rfidaccessoldpwd + StringTable.StringTable.Get(28084);
									}
									if (storecontent[i].RFIDuser1control > 3)
									{
										text = text + StringTable.StringTable.Get(29164) + rfidaccessoldpwd + StringTable.StringTable.Get(28084);
									}
									if (storecontent[i].RFIDuser2control > 3)
									{
										text = text + StringTable.StringTable.Get(29186) + rfidaccessoldpwd + StringTable.StringTable.Get(28084);
									}
									if (storecontent[i].RFIDuser3control > 3)
									{
										text = text + StringTable.StringTable.Get(29208) + rfidaccessoldpwd + StringTable.StringTable.Get(28084);
									}
								}
								// The data write is skipped entirely when the payload is empty.
								if (!string.IsNullOrEmpty(text3))
								{
									// RFIDOption is carried into the command only for data block
									// 5. Every other block sends 0.
									int num27 = storecontent[i].RFIDOption;
									if (storecontent[i].RFIDDatablock != 5)
									{
										num27 = 0;
									}
									// Blocks below 2 use a plain write. Blocks 2 to 5 write with
									// the matching user area's old write password (2 is user0, up
									// to 5 is user3). Block 6 uses its own command with the access
									// password. Blocks above 6 emit no write.
									if (storecontent[i].RFIDDatablock < 2)
									{
										text = text + StringTable.StringTable.Get(29230) + storecontent[i].HFstartblock.ToString() + StringTable.StringTable.Get(4134) + num14.ToString() + StringTable.StringTable.Get(4134) + storecontent[i].RFIDDatablock.ToString() + StringTable.StringTable.Get(4134) + num27.ToString() + StringTable.StringTable.Get(29768) + text3 + StringTable.StringTable.Get(28084);
									}
									else if (storecontent[i].RFIDDatablock < 6)
									{
										// Default password for the 2-to-5 range. Every value in
										// that range is then replaced by the matching user area's
										// password.
										string str = StringTable.StringTable.Get(22204);
										if (storecontent[i].RFIDDatablock == 2)
										{
											str = storecontent[i].RFIDuser0oldwritepwd;
										}
										else if (storecontent[i].RFIDDatablock == 3)
										{
											str = storecontent[i].RFIDuser1oldwritepwd;
										}
										else if (storecontent[i].RFIDDatablock == 4)
										{
											str = storecontent[i].RFIDuser2oldwritepwd;
										}
										else if (storecontent[i].RFIDDatablock == 5)
										{
											str = storecontent[i].RFIDuser3oldwritepwd;
										}
										text = text + StringTable.StringTable.Get(29230) + storecontent[i].HFstartblock.ToString() + StringTable.StringTable.Get(4134) + num14.ToString() + StringTable.StringTable.Get(4134) + storecontent[i].RFIDDatablock.ToString() + StringTable.StringTable.Get(4134) + num27.ToString() + StringTable.StringTable.Get(29802) + str + StringTable.StringTable.Get(29066) + text3 + StringTable.StringTable.Get(28084);
									}
									else if (storecontent[i].RFIDDatablock == 6)
									{
										text = text + StringTable.StringTable.Get(29814) + storecontent[i].RFIDaccessoldpwd + StringTable.StringTable.Get(29066) + text3 + StringTable.StringTable.Get(28084);
									}
								}
								// As in the GBGM branch, the kill password, new-password steps and
								// user-area password changes follow the write in the same order.
								if (storecontent[i].usekillpwd)
								{
									text = text + StringTable.StringTable.Get(29284) + rfidkillpwd + StringTable.StringTable.Get(28084);
								}
								if (rfidaccessnewpwd.Length == 8 && !rfidaccessnewpwd.Equals(StringTable.StringTable.Get(22204)))
								{
									text = text + StringTable.StringTable.Get(29056) + rfidaccessoldpwd + StringTable.StringTable.Get(29066) + rfidaccessnewpwd + StringTable.StringTable.Get(28084);
									if (storecontent[i].RFIDsecuritycontrol == 1)
									{
										text = text + StringTable.StringTable.Get(29294) + rfidaccessnewpwd + StringTable.StringTable.Get(28084);
									}
									if (storecontent[i].RFIDtidcontrol == 1)
									{
										text = text + StringTable.StringTable.Get(29316) + rfidaccessnewpwd + StringTable.StringTable.Get(28084);
									}
									if (storecontent[i].RFIDepccontrol == 1)
									{
										text = text + StringTable.StringTable.Get(29338) + rfidaccessnewpwd + StringTable.StringTable.Get(28084);
									}
									if (storecontent[i].RFIDuser0control >= 1 && storecontent[i].RFIDuser0control <= 3)
									{
										text = text + StringTable.StringTable.Get(29360) + storecontent[i].RFIDuser0control.ToString() + StringTable.StringTable.Get(28822) + rfidaccessnewpwd + StringTable.StringTable.Get(28084);
									}
									if (storecontent[i].RFIDuser1control >= 1 && storecontent[i].RFIDuser1control <= 3)
									{
										text = text + StringTable.StringTable.Get(29376) + storecontent[i].RFIDuser1control.ToString() + StringTable.StringTable.Get(28822) + rfidaccessnewpwd + StringTable.StringTable.Get(28084);
									}
									if (storecontent[i].RFIDuser2control >= 1 && storecontent[i].RFIDuser2control <= 3)
									{
										text = text + StringTable.StringTable.Get(29392) + storecontent[i].RFIDuser2control.ToString() + StringTable.StringTable.Get(28822) + rfidaccessnewpwd + StringTable.StringTable.Get(28084);
									}
									if (storecontent[i].RFIDuser3control >= 1 && storecontent[i].RFIDuser3control <= 3)
									{
										text = text + StringTable.StringTable.Get(29408) + storecontent[i].RFIDuser3control.ToString() + StringTable.StringTable.Get(28822) + rfidaccessnewpwd + StringTable.StringTable.Get(28084);
									}
								}
								if (storecontent[i].RFIDuser0resetreadpwd)
								{
									text += StringTable.StringTable.Get(29424);
								}
								else if (!storecontent[i].RFIDuser0oldwritepwd.Equals(StringTable.StringTable.Get(22204)) || !storecontent[i].RFIDuser0newreadpwd.Equals(StringTable.StringTable.Get(22204)))
								{
									text = text + StringTable.StringTable.Get(29482) + storecontent[i].RFIDuser0oldwritepwd + StringTable.StringTable.Get(29066) + storecontent[i].RFIDuser0newreadpwd + StringTable.StringTable.Get(28084);
								}
								if (!storecontent[i].RFIDuser0oldwritepwd.Equals(StringTable.StringTable.Get(22204)) || !storecontent[i].RFIDuser0newwritepwd.Equals(StringTable.StringTable.Get(22204)))
								{
									text = text + StringTable.StringTable.Get(29496) + storecontent[i].RFIDuser0oldwritepwd + StringTable.StringTable.Get(29066) + storecontent[i].RFIDuser0newwritepwd + StringTable.StringTable.Get(28084);
								}
								if (storecontent[i].RFIDuser1resetreadpwd)
								{
									text += StringTable.StringTable.Get(29510);
								}
								else if (!storecontent[i].RFIDuser1oldwritepwd.Equals(StringTable.StringTable.Get(22204)) || !storecontent[i].RFIDuser1newreadpwd.Equals(StringTable.StringTable.Get(22204)))
								{
									text = text + StringTable.StringTable.Get(29568) + storecontent[i].RFIDuser1oldwritepwd + StringTable.StringTable.Get(29066) + storecontent[i].RFIDuser1newreadpwd + StringTable.StringTable.Get(28084);
								}
								if (!storecontent[i].RFIDuser1oldwritepwd.Equals(StringTable.StringTable.Get(22204)) || !storecontent[i].RFIDuser1newwritepwd.Equals(StringTable.StringTable.Get(22204)))
								{
									text = text + StringTable.StringTable.Get(29582) + storecontent[i].RFIDuser1oldwritepwd + StringTable.StringTable.Get(29066) + storecontent[i].RFIDuser1newwritepwd + StringTable.StringTable.Get(28084);
								}
								if (storecontent[i].RFIDuser2resetreadpwd)
								{
									text += StringTable.StringTable.Get(29596);
								}
								else if (!storecontent[i].RFIDuser2oldwritepwd.Equals(StringTable.StringTable.Get(22204)) || !storecontent[i].RFIDuser2newreadpwd.Equals(StringTable.StringTable.Get(22204)))
								{
									text = text + StringTable.StringTable.Get(29654) + storecontent[i].RFIDuser2oldwritepwd + StringTable.StringTable.Get(29066) + storecontent[i].RFIDuser2newreadpwd + StringTable.StringTable.Get(28084);
								}
								if (!storecontent[i].RFIDuser2oldwritepwd.Equals(StringTable.StringTable.Get(22204)) || !storecontent[i].RFIDuser2newwritepwd.Equals(StringTable.StringTable.Get(22204)))
								{
									text = text + StringTable.StringTable.Get(29668) + storecontent[i].RFIDuser2oldwritepwd + StringTable.StringTable.Get(29066) + storecontent[i].RFIDuser2newwritepwd + StringTable.StringTable.Get(28084);
								}
								if (storecontent[i].RFIDuser3resetreadpwd)
								{
									text += StringTable.StringTable.Get(29682);
								}
								else if (!storecontent[i].RFIDuser3oldwritepwd.Equals(StringTable.StringTable.Get(22204)) || !storecontent[i].RFIDuser3newreadpwd.Equals(StringTable.StringTable.Get(22204)))
								{
									text = text + StringTable.StringTable.Get(29740) + storecontent[i].RFIDuser3oldwritepwd + StringTable.StringTable.Get(29066) + storecontent[i].RFIDuser3newreadpwd + StringTable.StringTable.Get(28084);
								}
								if (!storecontent[i].RFIDuser3oldwritepwd.Equals(StringTable.StringTable.Get(22204)) || !storecontent[i].RFIDuser3newwritepwd.Equals(StringTable.StringTable.Get(22204)))
								{
									text = text + StringTable.StringTable.Get(29754) + storecontent[i].RFIDuser3oldwritepwd + StringTable.StringTable.Get(29066) + storecontent[i].RFIDuser3newwritepwd + StringTable.StringTable.Get(28084);
								}
							}
						}
						else if (storecontent[i].RFIDEncodertype == 1)
						{
							if (storecontent[i].RFIDDatatype >= 2 && storecontent[i].RFIDDatatype <= 4)
							{
								text3 = StringTable.StringTable.Get(29824) + text3;
								storecontent[i].HFstartblock = 0;
								storecontent[i].DataAlignment = 0;
							}
							// num14 counts 8-hex-character blocks (4 bytes each), and the payload
							// is padded up to a whole block. Example: 20 characters give 3 blocks
							// and 4 pad characters.
							num14 = Convert.ToInt32(Math.Ceiling((double)((float)text3.Length / 8f)));
							int num28 = num14 * 8 - text3.Length;
							if (num28 > 0)
							{
								for (int m = 0; m < num28; m++)
								{
									if (storecontent[i].DataAlignment == 0)
									{
										text3 += StringTable.StringTable.Get(1918);
									}
									else if (storecontent[i].DataAlignment == 1)
									{
										text3 = StringTable.StringTable.Get(1918) + text3;
									}
									else if (storecontent[i].DataAlignment == 2)
									{
										text3 += StringTable.StringTable.Get(5084);
									}
									else if (storecontent[i].DataAlignment == 3)
									{
										text3 = StringTable.StringTable.Get(5084) + text3;
									}
								}
							}
							// Encoder header with encoder type, retry count and module power,
							// followed by one of two strings for HFreadverifylabel. It is emitted
							// only for the first object using encoder types 1 to 3 in this call.
							if (!flag2)
							{
								text = text + StringTable.StringTable.Get(29844) + storecontent[i].RFIDEncodertype.ToString() + StringTable.StringTable.Get(4134) + storecontent[i].RFIDerrortimes.ToString() + StringTable.StringTable.Get(4134) + storecontent[i].HFmodulepower.ToString() + StringTable.StringTable.Get(22608);
								if (storecontent[i].HFreadverifylabel)
								{
									text += StringTable.StringTable.Get(29856);
								}
								else
								{
									text += StringTable.StringTable.Get(29870);
								}
								flag2 = true;
							}
							// Nothing is written for an empty payload.
							if (text3.Length > 0)
							{
								// Split path: 32-character chunks of four blocks, each with its
								// own sequence number and start block HFstartblock + n × 4. The
								// last chunk takes the remainder. Example: 6 blocks give a 4-block
								// chunk, then a 2-block chunk at start + 4.
								if (num13 > 1)
								{
									int num29 = Convert.ToInt32(Math.Ceiling((double)((float)num14 / 4f)));
									int num30 = 4;
									for (int n = 0; n < num29; n++)
									{
										num30 = storecontent[i].HFstartblock + n * 4;
										string text15 = "";
										if (n < num29 - 1)
										{
											text15 = text3.Substring(n * 32, 32);
										}
										else
										{
											text15 = text3.Substring(n * 32);
										}
										int num31 = Convert.ToInt32(Math.Ceiling((double)((float)text15.Length / 8f)));
										text = text + StringTable.StringTable.Get(29884) + num3.ToString() + StringTable.StringTable.Get(29892) + num30.ToString() + StringTable.StringTable.Get(4134) + num31.ToString() + StringTable.StringTable.Get(28822) + text15 + StringTable.StringTable.Get(28084);
										num3++;
									}
								}
								else
								{
									// Single command with start block, block count and the whole
									// padded payload.
									text = text + StringTable.StringTable.Get(29902) + storecontent[i].HFstartblock.ToString() + StringTable.StringTable.Get(4134) + num14.ToString() + StringTable.StringTable.Get(28822) + text3 + StringTable.StringTable.Get(28084);
								}
							}
							// The control value is sent only when it is exactly two characters
							// long and Controlarea15693 is 1 or 2. Other areas emit nothing.
							if (!string.IsNullOrEmpty(storecontent[i].Controlvalue15693) && storecontent[i].Controlvalue15693.Length == 2 && storecontent[i].Controlarea15693 > 0)
							{
								if (storecontent[i].Controlarea15693 == 1)
								{
									text = text + StringTable.StringTable.Get(29914) + storecontent[i].Controlvalue15693 + StringTable.StringTable.Get(28084);
								}
								else if (storecontent[i].Controlarea15693 == 2)
								{
									text = text + StringTable.StringTable.Get(29938) + storecontent[i].Controlvalue15693 + StringTable.StringTable.Get(28084);
								}
							}
						}
						else if (storecontent[i].RFIDEncodertype == 2)
						{
							if (storecontent[i].RFIDDatatype >= 2 && storecontent[i].RFIDDatatype <= 4)
							{
								text3 = StringTable.StringTable.Get(29962) + text3;
								storecontent[i].HFstartblock = 1;
								storecontent[i].DataAlignment = 0;
							}
							// Blocks here are 32 hex characters (16 bytes), so num14 is the block
							// count and the payload is padded to whole blocks. Example: 40
							// characters give 2 blocks and 24 pad characters.
							num14 = Convert.ToInt32(Math.Ceiling((double)((float)text3.Length / 32f)));
							int num32 = num14 * 32 - text3.Length;
							if (num32 > 0)
							{
								for (int num33 = 0; num33 < num32; num33++)
								{
									if (storecontent[i].DataAlignment == 0)
									{
										text3 += StringTable.StringTable.Get(1918);
									}
									else if (storecontent[i].DataAlignment == 1)
									{
										text3 = StringTable.StringTable.Get(1918) + text3;
									}
									else if (storecontent[i].DataAlignment == 2)
									{
										text3 += StringTable.StringTable.Get(5084);
									}
									else if (storecontent[i].DataAlignment == 3)
									{
										text3 = StringTable.StringTable.Get(5084) + text3;
									}
								}
							}
							if (!flag2)
							{
								text = text + StringTable.StringTable.Get(29844) + storecontent[i].RFIDEncodertype.ToString() + StringTable.StringTable.Get(4134) + storecontent[i].RFIDerrortimes.ToString() + StringTable.StringTable.Get(4134) + storecontent[i].HFmodulepower.ToString() + StringTable.StringTable.Get(22608);
								if (storecontent[i].HFreadverifylabel)
								{
									text += StringTable.StringTable.Get(29856);
								}
								else
								{
									text += StringTable.StringTable.Get(29870);
								}
								flag2 = true;
							}
							// Collects the distinct sector numbers below 16 touched by this
							// object's writes. They are used for key changes when Sector14443A is
							// 16 or more.
							List<int> list = new List<int>();
							if (text3.Length > 0)
							{
								// Block numbers that must not receive data: 0 and every block
								// numbered 3 mod 4 up to 63. A start block equal to one of them is
								// moved up by one.
								int[] array3 = new int[]
								{
									0,
									3,
									7,
									11,
									15,
									19,
									23,
									27,
									31,
									35,
									39,
									43,
									47,
									51,
									55,
									59,
									63
								};
								int num34 = num14;
								int startBlock = storecontent[i].HFstartblock;
								for (int num35 = 0; num35 < num34; num35++)
								{
									// One bump is always enough, since no two listed numbers are
									// consecutive. Example: start block 3 becomes 4, and after
									// writing 4, 5 and 6 the counter reaches 7, which becomes 8.
									for (int num36 = 0; num36 < array3.Length; num36++)
									{
										if (startBlock == array3[num36])
										{
											startBlock++;
											break;
										}
									}
									string text16 = "";
									// Each pass takes the next 32-character block from the
									// payload. The last pass takes whatever remains.
									if (num35 < num34 - 1)
									{
										text16 = text3.Substring(num35 * 32, 32);
									}
									else
									{
										text16 = text3.Substring(num35 * 32);
									}
									// Sector of the target block, (block + 1) / 4. Example: blocks
									// 4 to 6 give sector 1 and blocks 1 to 2 give sector 0.
									int num37 = (startBlock + 1) / 4;
									if (!list.Contains(num37) && num37 < 16)
									{
										list.Add(num37);
									}
									// Blocks 64 and above get no command and the counter stops
									// advancing, so the remaining payload blocks of this object
									// are not written.
									if (startBlock < 64)
									{
										text = text + StringTable.StringTable.Get(29884) + num3.ToString() + StringTable.StringTable.Get(29892) + startBlock.ToString() + StringTable.StringTable.Get(30094) + text16 + StringTable.StringTable.Get(28084);
										num3++;
										startBlock++;
									}
								}
							}
							// Data types 2 to 4 end with a fixed string-table command, then one
							// command for each sector 1 to 15 with a fixed suffix.
							if (storecontent[i].RFIDDatatype >= 2 && storecontent[i].RFIDDatatype <= 4)
							{
								text += StringTable.StringTable.Get(30106);
								for (int num38 = 1; num38 <= 15; num38++)
								{
									text = text + StringTable.StringTable.Get(30244) + num38.ToString() + StringTable.StringTable.Get(30252);
								}
							}
							else if (storecontent[i].Encrypt14443A && !string.IsNullOrEmpty(storecontent[i].KEYAoldpwd) && !string.IsNullOrEmpty(storecontent[i].KEYBoldpwd))
							{
								if (storecontent[i].Sector14443A < 16)
								{
									if (storecontent[i].KEYAB14443A == 0 && !string.IsNullOrEmpty(storecontent[i].KEYAnewpwd))
									{
										text = text + StringTable.StringTable.Get(30244) + storecontent[i].Sector14443A.ToString() + StringTable.StringTable.Get(28822) + storecontent[i].KEYAoldpwd + StringTable.StringTable.Get(29066) + storecontent[i].KEYAnewpwd + StringTable.StringTable.Get(30384) + storecontent[i].KEYAnewpwd + StringTable.StringTable.Get(30398);
									}
									else if (storecontent[i].KEYAB14443A == 1 && !string.IsNullOrEmpty(storecontent[i].KEYBnewpwd))
									{
										text = text + StringTable.StringTable.Get(30244) + storecontent[i].Sector14443A.ToString() + StringTable.StringTable.Get(28822) + storecontent[i].KEYBoldpwd + StringTable.StringTable.Get(29066) + storecontent[i].KEYBnewpwd + StringTable.StringTable.Get(30410) + storecontent[i].KEYBnewpwd + StringTable.StringTable.Get(30424);
									}
									else if (!string.IsNullOrEmpty(storecontent[i].KEYAnewpwd) && !string.IsNullOrEmpty(storecontent[i].KEYBnewpwd))
									{
										text = text + StringTable.StringTable.Get(30244) + storecontent[i].Sector14443A.ToString() + StringTable.StringTable.Get(28822) + storecontent[i].KEYAoldpwd + StringTable.StringTable.Get(29066) + storecontent[i].KEYAnewpwd + StringTable.StringTable.Get(30384) + storecontent[i].KEYBnewpwd + StringTable.StringTable.Get(30424);
									}
									// Each key change is followed by either the custom
									// access-control value or a default string-table value.
									if (storecontent[i].Encrypt14443AControl)
									{
										text = text + StringTable.StringTable.Get(3684) + storecontent[i].Encrypt14443AControlvalue + StringTable.StringTable.Get(30436);
									}
									else
									{
										text += StringTable.StringTable.Get(30450);
									}
								}
								else if (list.Count > 0)
								{
									foreach (int num39 in list)
									{
										if (storecontent[i].KEYAB14443A == 0 && !string.IsNullOrEmpty(storecontent[i].KEYAnewpwd))
										{
											text = text + StringTable.StringTable.Get(30244) + num39.ToString() + StringTable.StringTable.Get(28822) + storecontent[i].KEYAoldpwd + StringTable.StringTable.Get(29066) + storecontent[i].KEYAnewpwd + StringTable.StringTable.Get(30384) + storecontent[i].KEYAnewpwd + StringTable.StringTable.Get(30398);
										}
										else if (storecontent[i].KEYAB14443A == 1 && !string.IsNullOrEmpty(storecontent[i].KEYBnewpwd))
										{
											text = text + StringTable.StringTable.Get(30244) + num39.ToString() + StringTable.StringTable.Get(28822) + storecontent[i].KEYBoldpwd + StringTable.StringTable.Get(29066) + storecontent[i].KEYBnewpwd + StringTable.StringTable.Get(30410) + storecontent[i].KEYBnewpwd + StringTable.StringTable.Get(30424);
										}
										else if (!string.IsNullOrEmpty(storecontent[i].KEYAnewpwd) && !string.IsNullOrEmpty(storecontent[i].KEYBnewpwd))
										{
											text = text + StringTable.StringTable.Get(30244) + num39.ToString() + StringTable.StringTable.Get(28822) + storecontent[i].KEYAoldpwd + StringTable.StringTable.Get(29066) + storecontent[i].KEYAnewpwd + StringTable.StringTable.Get(30384) + storecontent[i].KEYBnewpwd + StringTable.StringTable.Get(30424);
										}
										if (storecontent[i].Encrypt14443AControl)
										{
											text = text + StringTable.StringTable.Get(3684) + storecontent[i].Encrypt14443AControlvalue + StringTable.StringTable.Get(30436);
										}
										else
										{
											text += StringTable.StringTable.Get(30450);
										}
									}
								}
							}
						}
						else if (storecontent[i].RFIDEncodertype == 3)
						{
							num14 = Convert.ToInt32(Math.Ceiling((double)((float)text3.Length / 8f)));
							int num40 = num14 * 8 - text3.Length;
							if (num40 > 0)
							{
								for (int num41 = 0; num41 < num40; num41++)
								{
									if (storecontent[i].DataAlignment == 0)
									{
										text3 += StringTable.StringTable.Get(1918);
									}
									else if (storecontent[i].DataAlignment == 1)
									{
										text3 = StringTable.StringTable.Get(1918) + text3;
									}
									else if (storecontent[i].DataAlignment == 2)
									{
										text3 += StringTable.StringTable.Get(5084);
									}
									else if (storecontent[i].DataAlignment == 3)
									{
										text3 = StringTable.StringTable.Get(5084) + text3;
									}
								}
							}
							if (!flag2)
							{
								text = text + StringTable.StringTable.Get(29844) + storecontent[i].RFIDEncodertype.ToString() + StringTable.StringTable.Get(4134) + storecontent[i].RFIDerrortimes.ToString() + StringTable.StringTable.Get(4134) + storecontent[i].HFmodulepower.ToString() + StringTable.StringTable.Get(22608);
								if (storecontent[i].HFreadverifylabel)
								{
									text += StringTable.StringTable.Get(29856);
								}
								else
								{
									text += StringTable.StringTable.Get(29870);
								}
								flag2 = true;
							}
							if (text3.Length > 0)
							{
								// Payloads of more than 60 blocks are split into four-block
								// commands with running sequence numbers, as in encoder type 1.
								// Smaller ones go out in one command.
								if (num13 > 1 || num14 > 60)
								{
									int num42 = Convert.ToInt32(Math.Ceiling((double)((float)num14 / 4f)));
									int num43 = 4;
									for (int num44 = 0; num44 < num42; num44++)
									{
										num43 = storecontent[i].HFstartblock + num44 * 4;
										string text17 = "";
										if (num44 < num42 - 1)
										{
											text17 = text3.Substring(num44 * 32, 32);
										}
										else
										{
											text17 = text3.Substring(num44 * 32);
										}
										int num45 = Convert.ToInt32(Math.Ceiling((double)((float)text17.Length / 8f)));
										text = text + StringTable.StringTable.Get(29884) + num3.ToString() + StringTable.StringTable.Get(29892) + num43.ToString() + StringTable.StringTable.Get(4134) + num45.ToString() + StringTable.StringTable.Get(28822) + text17 + StringTable.StringTable.Get(28084);
										num3++;
									}
								}
								else
								{
									text = text + StringTable.StringTable.Get(29902) + storecontent[i].HFstartblock.ToString() + StringTable.StringTable.Get(4134) + num14.ToString() + StringTable.StringTable.Get(28822) + text3 + StringTable.StringTable.Get(28084);
								}
							}
							// Lock steps depend on HFlabeltype. Type 0 adds two commands, type 1
							// none, type 2 the same first command with a different second one, and
							// type 3 only the first command. Other types add nothing.
							if (storecontent[i].HFlocklabel)
							{
								if (storecontent[i].HFlabeltype == 0)
								{
									text += StringTable.StringTable.Get(30482);
									text += StringTable.StringTable.Get(30526);
								}
								else if (storecontent[i].HFlabeltype != 1)
								{
									if (storecontent[i].HFlabeltype == 2)
									{
										text += StringTable.StringTable.Get(30482);
										text += StringTable.StringTable.Get(30572);
									}
									else if (storecontent[i].HFlabeltype == 3)
									{
										text += StringTable.StringTable.Get(30482);
									}
								}
							}
						}
					}
				}
			}
			// The accumulated command text is returned. It is empty when no RFID object on this
			// label emitted anything.
			return text;
		}
	}
}
