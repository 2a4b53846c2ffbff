using System;
using UnityEngine;
using QuateVia;

namespace Prime31.GoKitLite
{
	/// <summary>
	/// Tweens text alpha through getter and setter delegates resolved from the target once, at
	/// construction.
	/// </summary>
	public class TextAlphaTweenProperty: ITweenable
	{
		Action<float> _setter; //function to set something (alpha value)
		Func<float> _getter; //function to get the something (alpha)
		
		bool _isRelative;
		float _targetValue;

		float _startValue;
		float _diffValue;

		public TextAlphaTweenProperty( GameObject target, float endValue, bool isRelative = false)
		{
			_setter = target.GetTextAlphaSetter();
			_getter = target.GetTextAlphaGetter();
			
			_targetValue = endValue;
			_isRelative = isRelative;
		}
		
		
		public void prepareForUse()
		{
			// The start value is captured when the tween begins, not at construction, so alpha
			// changes in between are respected.
			_startValue = _getter();
			
			//only base difference on starting value if used in relative mode.  Otherwise base it on target value only
			if( _isRelative )
			{
				// In relative mode the target is an offset. Start 0.3 with target 0.5 ends at 0.8.
				_diffValue = _targetValue;
			}
			else
			{
				// Absolute mode: start 0.2 with target 1 gives diff 0.8. At easedTime 0.5 the
				// alpha is 0.2 + 0.8 * 0.5 = 0.6.
				_diffValue = _targetValue - _startValue;
			}
		}
		
		
		/// <summary>
		/// easedTime of 0 gives the start value and 1 gives the end value. Eased values outside
		/// 0..1 overshoot proportionally.
		/// </summary>
		public void tick( float easedTime )
		{
			//SETTER SET TEXT ALPHA VALUE TO VALUE PROVIAD
			_setter( _startValue + _diffValue * easedTime );
		}
	}
}
