// Stand-in for the FastNoise library (Jordan Peck's FastNoise), which is not here: the members
// CloudManager sets, plus GetNoise, computing value or 2D/3D simplex noise summed into a fractal.
using System;

public class FastNoise
{
    public enum NoiseType { Value, ValueFractal, Simplex, SimplexFractal }
    public enum Interp { Linear, Hermite, Quintic }
    public enum FractalType { FBM, Billow, RigidMulti }

    private readonly int[] _perm = new int[512];
    private float _frequency = 0.01f;
    private Interp _interp = Interp.Quintic;
    private NoiseType _noiseType = NoiseType.Simplex;
    private FractalType _fractalType = FractalType.FBM;
    private int _octaves = 3;
    private float _lacunarity = 2f, _gain = 0.5f, _bounding;

    public FastNoise(int seed = 1337)
    {
        var random = new Random(seed);
        for (int i = 0; i < 256; i++) _perm[i] = i;
        for (int i = 255; i > 0; i--)
        {
            int j = random.Next(i + 1), t = _perm[i];
            _perm[i] = _perm[j];
            _perm[j] = t;
        }
        for (int i = 0; i < 256; i++) _perm[i + 256] = _perm[i];
        CalcBounding();
    }

    public void SetFrequency(float frequency) { _frequency = frequency; }
    public void SetInterp(Interp interp) { _interp = interp; }
    public void SetNoiseType(NoiseType noiseType) { _noiseType = noiseType; }
    public void SetFractalType(FractalType fractalType) { _fractalType = fractalType; }
    public void SetFractalOctaves(int octaves) { _octaves = Math.Max(1, octaves); CalcBounding(); }

    private void CalcBounding()
    {
        float amp = 1, sum = 1;
        for (int i = 1; i < _octaves; i++) { amp *= _gain; sum += amp; }
        _bounding = 1 / sum;
    }

    /// <summary>About -1..1.</summary>
    public float GetNoise(float x, float y) { return GetNoise(x, y, 0, false); }

    /// <summary>About -1..1.</summary>
    public float GetNoise(float x, float y, float z) { return GetNoise(x, y, z, true); }

    private float GetNoise(float x, float y, float z, bool is3D)
    {
        x *= _frequency; y *= _frequency; z *= _frequency;
        bool simplex = _noiseType == NoiseType.Simplex || _noiseType == NoiseType.SimplexFractal;
        if (_noiseType == NoiseType.Value || _noiseType == NoiseType.Simplex) return Single(x, y, z, is3D, simplex, 0);
        float sum = 0, amp = 1;
        for (int i = 0; i < _octaves; i++)
        {
            float n = Single(x, y, z, is3D, simplex, i);
            if (_fractalType == FractalType.Billow) n = Math.Abs(n) * 2 - 1;
            else if (_fractalType == FractalType.RigidMulti) n = 1 - Math.Abs(n);
            sum += n * amp;
            x *= _lacunarity; y *= _lacunarity; z *= _lacunarity;
            amp *= _gain;
        }
        return sum * _bounding;
    }

    private float Single(float x, float y, float z, bool is3D, bool simplex, int offset)
    {
        if (simplex) return is3D ? Simplex3(offset, x, y, z) : Simplex2(offset, x, y);
        return Value(offset, x, y, is3D ? z : 0);
    }

    private int Hash(int offset, int x, int y, int z)
    {
        return _perm[(_perm[(_perm[(x + offset) & 255] + y) & 255] + z) & 255];
    }

    private float Lerp(float a, float b, float t) { return a + (b - a) * t; }

    private float Curve(float t)
    {
        switch (_interp)
        {
            case Interp.Hermite: return t * t * (3 - 2 * t);
            case Interp.Quintic: return t * t * t * (t * (t * 6 - 15) + 10);
            default: return t;
        }
    }

    private float Value(int offset, float x, float y, float z)
    {
        int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y), z0 = (int)Math.Floor(z);
        float xs = Curve(x - x0), ys = Curve(y - y0), zs = Curve(z - z0);
        Func<int, int, int, float> v = (i, j, k) => Hash(offset, i, j, k) / 127.5f - 1;
        float a = Lerp(Lerp(v(x0, y0, z0), v(x0 + 1, y0, z0), xs), Lerp(v(x0, y0 + 1, z0), v(x0 + 1, y0 + 1, z0), xs), ys);
        float b = Lerp(Lerp(v(x0, y0, z0 + 1), v(x0 + 1, y0, z0 + 1), xs), Lerp(v(x0, y0 + 1, z0 + 1), v(x0 + 1, y0 + 1, z0 + 1), xs), ys);
        return Lerp(a, b, zs);
    }

    private static readonly int[,] Grad3 =
    {
        { 1, 1, 0 }, { -1, 1, 0 }, { 1, -1, 0 }, { -1, -1, 0 }, { 1, 0, 1 }, { -1, 0, 1 },
        { 1, 0, -1 }, { -1, 0, -1 }, { 0, 1, 1 }, { 0, -1, 1 }, { 0, 1, -1 }, { 0, -1, -1 }
    };

    private float Corner(int offset, int i, int j, int k, float x, float y, float z, float r)
    {
        float t = r - x * x - y * y - z * z;
        if (t < 0) return 0;
        int g = Hash(offset, i, j, k) % 12;
        t *= t;
        return t * t * (Grad3[g, 0] * x + Grad3[g, 1] * y + Grad3[g, 2] * z);
    }

    private float Simplex2(int offset, float x, float y)
    {
        const float F2 = 0.36602540378f, G2 = 0.2113248654f;
        float s = (x + y) * F2;
        int i = (int)Math.Floor(x + s), j = (int)Math.Floor(y + s);
        float t = (i + j) * G2;
        float x0 = x - (i - t), y0 = y - (j - t);
        int i1 = x0 > y0 ? 1 : 0, j1 = 1 - i1;
        float x1 = x0 - i1 + G2, y1 = y0 - j1 + G2;
        float x2 = x0 - 1 + 2 * G2, y2 = y0 - 1 + 2 * G2;
        float n = Corner(offset, i, j, 0, x0, y0, 0, 0.5f) + Corner(offset, i + i1, j + j1, 0, x1, y1, 0, 0.5f)
                  + Corner(offset, i + 1, j + 1, 0, x2, y2, 0, 0.5f);
        return 70 * n;
    }

    private float Simplex3(int offset, float x, float y, float z)
    {
        const float F3 = 1f / 3, G3 = 1f / 6;
        float s = (x + y + z) * F3;
        int i = (int)Math.Floor(x + s), j = (int)Math.Floor(y + s), k = (int)Math.Floor(z + s);
        float t = (i + j + k) * G3;
        float x0 = x - (i - t), y0 = y - (j - t), z0 = z - (k - t);
        int i1, j1, k1, i2, j2, k2;
        if (x0 >= y0)
        {
            if (y0 >= z0) { i1 = 1; j1 = 0; k1 = 0; i2 = 1; j2 = 1; k2 = 0; }
            else if (x0 >= z0) { i1 = 1; j1 = 0; k1 = 0; i2 = 1; j2 = 0; k2 = 1; }
            else { i1 = 0; j1 = 0; k1 = 1; i2 = 1; j2 = 0; k2 = 1; }
        }
        else
        {
            if (y0 < z0) { i1 = 0; j1 = 0; k1 = 1; i2 = 0; j2 = 1; k2 = 1; }
            else if (x0 < z0) { i1 = 0; j1 = 1; k1 = 0; i2 = 0; j2 = 1; k2 = 1; }
            else { i1 = 0; j1 = 1; k1 = 0; i2 = 1; j2 = 1; k2 = 0; }
        }
        float n = Corner(offset, i, j, k, x0, y0, z0, 0.6f)
                  + Corner(offset, i + i1, j + j1, k + k1, x0 - i1 + G3, y0 - j1 + G3, z0 - k1 + G3, 0.6f)
                  + Corner(offset, i + i2, j + j2, k + k2, x0 - i2 + 2 * G3, y0 - j2 + 2 * G3, z0 - k2 + 2 * G3, 0.6f)
                  + Corner(offset, i + 1, j + 1, k + 1, x0 - 1 + 3 * G3, y0 - 1 + 3 * G3, z0 - 1 + 3 * G3, 0.6f);
        return 32 * n;
    }
}
