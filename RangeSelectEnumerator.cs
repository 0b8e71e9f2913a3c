/*
 * Presents indices 1 through a count as a lazily converted sequence. A constructor puts the
 * selector and count delegates in a nested source. That source's iterator calls the selector for
 * each index, and Current passes the item through the converter. The outer enumerator only
 * forwards MoveNext, Reset and Dispose to that iterator. The count delegate is read again on every
 * step, so a count that changes during enumeration moves the stopping point. The nested iterators
 * do not support Reset, so a pass cannot be restarted.
 */
using System;using System.Collections;using System.Collections.Generic;using System.Diagnostics;internal class RangeSelectEnumerator<TResult, TSource> : IEnumerator<TResult>, IDisposable, IEnumerator where TResult : class where TSource : class
{
	/// <summary>
	/// Applied on every read of Current rather than once per item, so a converter with side effects
	/// runs again on each read.
	/// </summary>
	protected readonly Func<TSource, TResult> converter;

	/// <summary>
	/// Set to null by Dispose, after which every member treats the sequence as empty.
	/// </summary>
	protected IEnumerator<TSource> source;

	public RangeSelectEnumerator(Func<int> upperBound, Func<int, TSource> selector, Func<TSource, TResult> converter)
	{
		RangeSelectEnumerator<TResult, TSource>.IndexRangeSource rangeSource = new RangeSelectEnumerator<TResult, TSource>.IndexRangeSource();
		rangeSource.Selector = selector;
		rangeSource.UpperBound = upperBound;
		this.converter = converter;
		source = rangeSource.CreateIterator();
	}

	/// <summary>
	/// Works like the int overload, except the selector receives each index boxed as object.
	/// </summary>
	public RangeSelectEnumerator(Func<int> upperBound, Func<object, TSource> selector, Func<TSource, TResult> converter)
	{
		RangeSelectEnumerator<TResult, TSource>.ObjectIndexSource rangeSource = new RangeSelectEnumerator<TResult, TSource>.ObjectIndexSource();
		rangeSource.Selector = selector;
		rangeSource.UpperBound = upperBound;
		this.converter = converter;
		source = rangeSource.CreateIterator();
	}

	object IEnumerator.Current
	{
		get
		{
			return Current;
		}
	}

	public virtual TResult Current
	{
		get
		{
			Func<TSource, TResult> convert = converter;
			IEnumerator<TSource> enumerator = source;
			TSource item;
			// After Dispose the converter still runs, receiving default(TSource), which is null
			// because TSource is a class.
			if (enumerator != null)
			{
				item = enumerator.Current;
			}
			else
			{
				TSource fallback;
				fallback = default(TSource);
				item = fallback;
			}
			return convert(item);
		}
	}

	public virtual void Dispose()
	{
		source?.Dispose();
		source = null;
	}

	public virtual bool MoveNext()
	{
		// Returns false once disposed instead of throwing.
		return source?.MoveNext() ?? false;
	}

	public virtual void Reset()
	{
		// The nested iterators throw NotSupportedException here, so this cannot rewind the
		// sequence.
		source?.Reset();
	}

	private sealed class ObjectIndexSource
	{
		public Func<object, TSource> Selector;

		public Func<int> UpperBound;

		internal IEnumerator<TSource> CreateIterator()
		{
			RangeSelectEnumerator<TResult, TSource>.ObjectIndexSource.ObjectRangeIterator iterator = new RangeSelectEnumerator<TResult, TSource>.ObjectIndexSource.ObjectRangeIterator(0);
			iterator.owner = this;
			return iterator;
		}

		internal sealed class ObjectRangeIterator : IEnumerator<TSource>, IDisposable, IEnumerator
		{
			private int state;

			private TSource current;

			public RangeSelectEnumerator<TResult, TSource>.ObjectIndexSource owner;

			private int index;

			[DebuggerHidden]
			public ObjectRangeIterator(int state)
			{
				this.state = state;
			}

			[DebuggerHidden]
			void IDisposable.Dispose()
			{
				state = -2;
			}

			/// <summary>
			/// State 0 starts at index 1 and state 1 advances the index. Any other state ends
			/// enumeration: -1 while a step runs or after the end, -2 after Dispose.
			/// </summary>
			bool IEnumerator.MoveNext()
			{
				int currentState = state;
				RangeSelectEnumerator<TResult, TSource>.ObjectIndexSource source = owner;
				switch (currentState)
				{
				case 0:
					// Set before the delegates run, so if UpperBound or Selector throws, state
					// stays -1 and later calls return false.
					state = -1;
					index = 1;
					break;
				case 1:
				{
					state = -1;
					int previous = index;
					index = previous + 1;
					break;
				}
				default:
					return false;
				}
				// The bound is inclusive and read again on each step. If UpperBound returns 3, the
				// selector sees 1, 2 and 3, and the fourth call returns false. A result of 0 or
				// less yields nothing.
				if (index <= source.UpperBound())
				{
					current = source.Selector(index);
					state = 1;
					return true;
				}
				return false;
			}

			TSource IEnumerator<TSource>.Current
			{
				[DebuggerHidden]
				get
				{
					return current;
				}
			}

			[DebuggerHidden]
			void IEnumerator.Reset()
			{
				throw new NotSupportedException();
			}

			object IEnumerator.Current
			{
				[DebuggerHidden]
				get
				{
					return current;
				}
			}
		}
	}

	private sealed class IndexRangeSource
	{
		public Func<int, TSource> Selector;

		public Func<int> UpperBound;

		internal IEnumerator<TSource> CreateIterator()
		{
			RangeSelectEnumerator<TResult, TSource>.IndexRangeSource.IndexRangeIterator iterator = new RangeSelectEnumerator<TResult, TSource>.IndexRangeSource.IndexRangeIterator(0);
			iterator.owner = this;
			return iterator;
		}

		/// <summary>
		/// Matches ObjectRangeIterator step for step, but passes the index to the selector as an
		/// int.
		/// </summary>
		internal sealed class IndexRangeIterator : IEnumerator<TSource>, IDisposable, IEnumerator
		{
			private int state;

			private TSource current;

			public RangeSelectEnumerator<TResult, TSource>.IndexRangeSource owner;

			private int index;

			[DebuggerHidden]
			public IndexRangeIterator(int state)
			{
				this.state = state;
			}

			[DebuggerHidden]
			void IDisposable.Dispose()
			{
				// State -2 falls to the default branch, so MoveNext returns false from then on.
				state = -2;
			}

			bool IEnumerator.MoveNext()
			{
				int currentState = state;
				RangeSelectEnumerator<TResult, TSource>.IndexRangeSource source = owner;
				switch (currentState)
				{
				case 0:
					state = -1;
					index = 1;
					break;
				case 1:
				{
					state = -1;
					int previous = index;
					index = previous + 1;
					break;
				}
				default:
					return false;
				}
				if (index <= source.UpperBound())
				{
					current = source.Selector(index);
					state = 1;
					return true;
				}
				return false;
			}

			TSource IEnumerator<TSource>.Current
			{
				[DebuggerHidden]
				get
				{
					return current;
				}
			}

			[DebuggerHidden]
			void IEnumerator.Reset()
			{
				throw new NotSupportedException();
			}

			object IEnumerator.Current
			{
				[DebuggerHidden]
				get
				{
					return current;
				}
			}
		}
	}
}
