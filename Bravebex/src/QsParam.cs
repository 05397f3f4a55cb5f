/*
 * Provides fixed-length float vectors with element-wise multiply and add, which throw
 * ArgumentException when the lengths differ. QsParamModifier holds a multiplier vector and an
 * addend vector and computes (1 + Mul) * origin + Add element by element. Its Parse method builds
 * such a modifier by substituting comma-separated numbers into a format string of "mul:add" pairs.
 */
using System;

public class QsParam
{
    private float[] _Params;
    public QsParam()
    {
        _Params = new float[1];
        InitZero();
    }
    public QsParam(int dimension)
    {
        _Params = new float[dimension];
        InitZero();
    }
    /// <summary>
    /// The array reference is stored as given, without a copy, so later changes to the caller's
    /// array show through this object.
    /// </summary>
    public QsParam(float[] init)
    {
        _Params = init;
    }

    /// <summary>
    /// This makes a full element copy, so the copy and the source can be changed separately.
    /// </summary>
    public QsParam(QsParam copy)
    {
        _Params = new float[copy._Params.Length];
        for (int i = 0; i < _Params.Length; ++i)
        {
            _Params[i] = copy._Params[i];
        }
    }

    public int Count
    {
        get
        {
            return _Params.Length;
        }
    }

    public float this[int idx]
    {
        get
        {
            return _Params[idx];
        }
    }

    /// <summary>
    /// InitOne and InitZero return this so they can be chained onto a constructor.
    /// </summary>
    public QsParam InitOne()
    {
        for (int i = 0; i < _Params.Length; ++i)
        {
            _Params[i] = 1;
        }
        return this;
    }

    public QsParam InitZero()
    {
        for (int i = 0; i < _Params.Length; ++i)
        {
            _Params[i] = 0;
        }
        return this;
    }

    public void Mul(QsParam x)
    {
        if( Count != x.Count )
        {
            throw new ArgumentException("Qsparam count not match.");
        }

        for(int i = 0; i < Count; ++i )
        {
            _Params[i] *= x._Params[i];
        }
    }

    public void Add(QsParam x)
    {
        if (Count != x.Count)
        {
            throw new ArgumentException("Qsparam count not match.");
        }

        for (int i = 0; i < Count; ++i)
        {
            _Params[i] += x._Params[i];
        }
    }
}


public class QsParamModifier
{
    QsParam Mul;
    QsParam Add;

    public QsParamModifier(int dimension)
    {
        Mul = new QsParam(dimension).InitZero(); ;
        Add = new QsParam(dimension).InitZero(); ;
    }

    public QsParamModifier(QsParam mul, QsParam add)
    {
        Mul = mul;
        Add = add;
    }

    public QsParamModifier(QsParamModifier copy)
    {
        Mul = new QsParam(copy.Mul);
        Add = new QsParam(copy.Add);
    }

    /// <summary>
    /// For one element with Mul 0.5, origin 4 and Add 1, the result starts at 1, becomes 1.5, is
    /// multiplied to 6, and ends at 7. The origin must have the same length as Mul, or Mul()
    /// throws.
    /// </summary>
    public QsParam Apply(QsParam origin)
    {
        QsParam ret = new QsParam(Mul.Count);
        ret.InitOne();
        ret.Add(Mul);
        ret.Mul(origin);
        ret.Add(Add);

        return ret;
    }

    /// <summary>
    /// Multipliers are added, not compounded, as in QsFloatMod: 0.1 plus 0.2 gives a factor of 1.3.
    /// </summary>
    public void Accumulate(QsParamModifier mod)
    {
        Mul.Add(mod.Mul);
        Add.Add(mod.Add);
    }

    public static QsParamModifier Parse(string text, string format)
    {
        // For text "2,3" and format "{0}:1,0:{1}", the formatted string is "2:1,0:3". That gives
        // Mul [2, 0] and Add [1, 3].
        string[] paramsNameValue = text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        float[] parmasValue = new float[paramsNameValue.Length];
        object[] formatArgs = new object[paramsNameValue.Length];
        for (int i = 0; i < parmasValue.Length; ++i)
        {
            parmasValue[i] = float.Parse(paramsNameValue[i]);
            formatArgs[i] = parmasValue[i];
        }

        string formatedText = string.Format(format, formatArgs);
        string[] paramModifierValues = formatedText.Split(',');
        float[] paramMuls = new float[paramModifierValues.Length];
        float[] paramAdds = new float[paramModifierValues.Length];

        for (int i = 0; i < paramModifierValues.Length; ++i)
        {
            // Each formatted element must have a colon and two numbers, or the parse or the index
            // read throws.
            string[] modifier = paramModifierValues[i].Split(':');
            paramMuls[i] = float.Parse(modifier[0]);
            paramAdds[i] = float.Parse(modifier[1]);
        }

        return new QsParamModifier(new QsParam(paramMuls), new QsParam(paramAdds));
    }
}


public class QsParamManager
{
    public QsParamManager()
    {

    }
}
