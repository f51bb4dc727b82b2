/*
 * A null-aware wrapper: "none" means the stored value is null, and each helper runs its function
 * only when the value is non-null. For a non-nullable value type the check never fails, so the
 * functions always run.
 */
using System;

[Serializable]
public class Optional<T>
{
	public T value;

	public Optional(T value)
	{
		this.value = value;
	}

	public void ifsome(Action<T> func)
	{
		if (this.value != null)
			func(this.value);
	}

	public Optional<U> map<U>(Func<T, U> func)
	{
		if (this.value != null)
			return new Optional<U>(func(this.value));
		// When empty, the result wraps default(U), which is null for reference types.
		return new Optional<U>(default(U));
	}

	public Optional<U> flatMap<U>(Func<T, Optional<U>> func)
	{
		if (this.value != null)
			return func(this.value);
		return new Optional<U>(default(U));
	}

	public T unwrap()
	{
		// Throws when empty, so call this only when a value is known to be present.
		if (this.value == null)
			throw new Exception("Unwrapping an optional \uF631");
		return this.value;
	}

	public T valueOr(T another)
	{
		if (this.value == null)
			return another;
		return this.value;
	}
}

/// <summary>
/// Static helpers: from wraps any value, and map applies the function only to a non-null object,
/// returning default(U) otherwise.
/// </summary>
public class Null
{
	public static Optional<T> from<T>(T obj)
	{
		return new Optional<T>(obj);
	}

	public static U map<T, U>(T obj, Func<T, U> func)
	{
		if (obj != null)
			return func(obj);
		return default(U);
	}
}
