using UnityEngine;

namespace RALREVAN
{
	/// <summary>
	/// A curve that can be inverted: GetInputFromOutput undoes Evaluate.
	/// </summary>
	public abstract class Function_Base
	{
		public abstract float Evaluate(float fInput);
		public abstract float GetInputFromOutput(float fOutput);
	}

	/// <summary>
	/// Pass in two input/results, or one start-input/asymptote.
	/// Which is more precise, without knowledge of how the server calculates the formula, is unknown.
	/// </summary>
	public class Function_Hyperbolic : Function_Base
	{
		/// <summary>
		/// The fields match the first constructor: two sample points plus the asymptote.
		/// </summary>
		public class JSON_Configuration1
		{
			public float					Input1;
			public float					Output1;
			public float					Input2;
			public float					Output2;
			public float					OutputAsymptote;
		}
		public class JSON_Configuration2
		{
			public float					SlopeAtZero;
			public float					OutputAsymptote;
		}


		/// <summary>
		/// The curve is f(x) = A - B/(x - C). A is the output asymptote, and C is the input where f
		/// has its pole.
		/// </summary>
		float								A;
		float								B;
		float								C;


		/// <summary>
		///	The two input/output pairs need not be in a particular order.
		/// </summary>
		public Function_Hyperbolic(float fInput1, float fOutput1, float fInput2, float fOutput2, float fOutputAsymptote)
		{
			A = fOutputAsymptote;
			// Solved from both sample points with A fixed. Equal outputs divide by zero.
			C = (A * (fInput1 - fInput2) + fInput2 * fOutput2 - fInput1 * fOutput1) / (fOutput2 - fOutput1);
			B = A * fInput1 - A * C - fInput1 * fOutput1 + C * fOutput1;
		}

		/// <summary>
		/// If a formula istn't able to be calculated accurately, do this and input in
		/// </summary>
		public Function_Hyperbolic(float fSlopeAtZero, float fOutputAsymptote)
		{
			A = fOutputAsymptote;
			// Chosen so that f(0)=0 and f'(0)=fSlopeAtZero. Example: slope 2 with asymptote 10
			// gives B=50, C=-5, and f(0)=10-50/5=0. A slope of zero divides by zero.
			B = fOutputAsymptote * fOutputAsymptote / fSlopeAtZero;
			C = -fOutputAsymptote / fSlopeAtZero;
		}

		public Function_Hyperbolic(JSON_Configuration1 config) : this(config.Input1, config.Output1, config.Input2, config.Output2, config.OutputAsymptote)
		{
		}
		public Function_Hyperbolic(JSON_Configuration2 config) : this(config.SlopeAtZero, config.OutputAsymptote)
		{
		}



		public override float Evaluate(float fInput)
		{
			return A - (B / (fInput - C));
		}

		public override float GetInputFromOutput(float fOutput)
		{
			// The asymptote itself is never reached, so 0 is returned as a fallback.
			if (fOutput == A)
			{//divide by zero
				return 0.0f;
			}
			// This is x = C + B/(A - y), rearranged.
			return ((C * fOutput) - (A * C) - B) / (fOutput - A);
		}
	}
}
