/*
 * Parses atlas text into named pixel rectangles, one per matching region block, in text order.
 * Images is complete once the constructor returns.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Assets.Sources
{
  public class Atlas
  {
    public class ImageRegion
    {
      public string Name;
      public int X;
      public int Y;
      public int SizeX;
      public int SizeY;
    }

    public List<ImageRegion> Images = new List<ImageRegion>();

    /// <summary>
    /// Matches only unrotated regions written with two-space indents. The orig, offset and index
    /// lines must be present, but their values are discarded.
    /// </summary>
    Regex regex = new Regex (
      @"(?<name>.*)\n  rotate: false\n  xy: (?<x>\d*), (?<y>\d*)\n  size: (?<sizeX>\d*), (?<sizeY>\d*)\n  orig: \d*, \d*\n  offset: \d*, \d*\n  index: [-]?\d*");

    public Atlas(string data)
    {
      for (var m = regex.Match(data); m.Success; m = m.NextMatch())
      {
        // Since . stops at a line break, the name is the whole line before rotate, and .png is
        // appended to it.
        var im = new ImageRegion
        {
          Name = m.Groups["name"].Value + ".png",
          X = int.Parse(m.Groups["x"].Value),
          Y = int.Parse(m.Groups["y"].Value),
          SizeX = int.Parse(m.Groups["sizeX"].Value),
          SizeY = int.Parse(m.Groups["sizeY"].Value)
        };
        this.Images.Add(im);
      }
    }
  }
}
