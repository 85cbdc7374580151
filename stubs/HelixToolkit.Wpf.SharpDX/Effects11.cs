// Stands in for the Effects11 types (SharpDX.Direct3D11.Effects), missing from SharpDX.Direct3D11 4.0.1 and not
// served: an effect keeps its techniques, passes and variables as state; nothing is compiled or drawn.
using System;
using System.Collections.Generic;

namespace SharpDX.Direct3D11
{
    public class Effect
    {
        private readonly List<EffectTechnique> _techniques = new List<EffectTechnique>();
        private readonly List<EffectVariable> _variables = new List<EffectVariable>();

        // With no shader to reflect on, a technique or variable exists from the first time it is named.
        public EffectTechnique GetTechniqueByName(string name)
        {
            var technique = _techniques.Find(t => t.Name == name);
            if (technique == null)
                _techniques.Add(technique = new EffectTechnique(name));
            return technique;
        }

        public EffectVariable GetVariableByName(string name)
        {
            var variable = _variables.Find(v => v.Name == name);
            if (variable == null)
                _variables.Add(variable = new EffectVariable(name));
            return variable;
        }

        public EffectVariable GetVariableByIndex(int index)
        {
            return _variables[index];
        }
    }

    public class EffectTechnique
    {
        private readonly List<EffectPass> _passes = new List<EffectPass>();

        public EffectTechnique(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public EffectPass GetPassByName(string name)
        {
            var pass = _passes.Find(p => p.Name == name);
            if (pass == null)
                _passes.Add(pass = new EffectPass(name));
            return pass;
        }

        public EffectPass GetPassByIndex(int index)
        {
            return _passes[index];
        }
    }

    public class EffectPass
    {
        public EffectPass(string name)
        {
            Name = name;
        }

        public string Name { get; }

        // Binds the pass's shaders and states on the context; the stand-in has none to bind.
        public void Apply(DeviceContext context)
        {
        }
    }

    public class EffectVariable
    {
        public EffectVariable(string name)
        {
            Name = name;
        }

        public string Name { get; }

        // Writes the value into the effect's constant buffer; the stand-in has no shader to write to.
        public void SetRawValue(IntPtr data, int offset, int count)
        {
        }

        public EffectMatrixVariable AsMatrix()
        {
            return new EffectMatrixVariable();
        }

        public EffectScalarVariable AsScalar()
        {
            return new EffectScalarVariable();
        }

        public EffectShaderResourceVariable AsShaderResource()
        {
            return new EffectShaderResourceVariable();
        }
    }

    public class EffectMatrixVariable
    {
        public void SetMatrix(ref Matrix matrix)
        {
        }
    }

    public class EffectScalarVariable
    {
        public void Set(bool value)
        {
        }
    }

    public class EffectShaderResourceVariable
    {
        public void SetResource(ShaderResourceView resource)
        {
        }
    }
}
