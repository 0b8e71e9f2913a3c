/*
 * The shape of a key made of an int array: its last value and a copy of all its values.
 * IntArrayKey implements it.
 */
internal interface IntArrayBase
{
    int GetLastValue();

    int[] GetValues();
}
