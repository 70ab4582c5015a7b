// Stand-in for the FastNoise library, which is not here: only the members CloudManager calls. It
// keeps the settings CloudManager gives; nothing in the game reads noise from it (the clouds'
// shape comes from the native library's GenerateCloud).
public class FastNoise
{
    public enum NoiseType { Value, ValueFractal, Simplex, SimplexFractal }
    public enum Interp { Linear, Hermite, Quintic }
    public enum FractalType { FBM, Billow, RigidMulti }

    public float Frequency = 0.01f;
    public Interp Interpolation = Interp.Quintic;
    public NoiseType Noise = NoiseType.Simplex;
    public FractalType Fractal = FractalType.FBM;
    public int Octaves = 3;

    public FastNoise(int seed = 1337) { }

    public void SetFrequency(float frequency) { Frequency = frequency; }
    public void SetInterp(Interp interp) { Interpolation = interp; }
    public void SetNoiseType(NoiseType noiseType) { Noise = noiseType; }
    public void SetFractalType(FractalType fractalType) { Fractal = fractalType; }
    public void SetFractalOctaves(int octaves) { Octaves = octaves; }
}
