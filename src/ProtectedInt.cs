using System.Collections.Generic;
using UnityEngine;
using System.Linq;

// This will allow to store a protected int.
// I don't want the user to have easier access to their money,
// XP, or other things.
// Explanation:
// It's impossible to protect from data modification if they
// have physical access to the device. The simplest option is
// to sum all the items in our list and call ourselves it's
// finished. It wouldn't take a knowledgeable developer more
// than a couple of &! bit flips away from stealing our hard
// earned ints.
//
// Instead, I decided to calculate a checksum on the list.
//
// Why?
//
// Because an attacker flipping any bit in our list will most
// certainly generate a different checksum. This given we use
// a decent checksum algorithm, of course.
//
// P.S: Added randomization. The value is split into several
// random pieces that will be later added together.
// This to, hopefully, break table layout even further and
// add more work.

public class ProtectedInt
{
    /// <summary>
    /// The stored number is the sum of these parts; the checksum covers their order too.
    /// </summary>
    private readonly LinkedList<int> values;
    private int savedChecksum;

    // Idea:
    // Do not allow to split into more than x elements.
    // This could protect against crashes.
    private const int MaxParts = 10;

    public ProtectedInt(int init)
    {
        values = new LinkedList<int>();

        var currentInit = init;

        // Splits into three random parts. Random.Range with ints excludes the upper bound; for
        // 100, 40 then 30 then 20 leaves 10 as a fourth part. For zero or negative init every part
        // is the full remainder logic's min value.
        for (var i = 0; i < 3; i++)
        {
            var randInt = Random.Range(0, currentInit);
            values.AddLast(randInt);

            currentInit -= randInt;
        }

        // A remainder is appended only when non-zero, so the list can hold three or four parts.
        if (currentInit != 0)
        {
            values.AddLast(currentInit);
        }

        savedChecksum = Checksum();
    }

    public int Value
    {
        get
        {
            var result = 0;

            foreach (var element in values)
            {
                result += element;
            }

            // On a checksum mismatch the value reads as 0 rather than throwing.
            return savedChecksum == Checksum() ? result : 0;
        }
    }

    // https://stackoverflow.com/questions/2389385/how-can-i-combine-two-hashes-in-c
    private int Checksum()
    {
        var node = values.First;
        // Assumes at least one part; the constructor always adds three.
        var result = values.First.Value;

        while (node.Next != null)
        {
            node = node.Next;

            // Combining is order-sensitive: h1 * 33 XOR h2, wrapping on overflow.
            result = CombineHashCodes(result, node.Value);
        }

        return result;
    }

    // ============================ API ============================

    public void Add(int addition)
    {
        // Check for random splitting
        if (
            values.Count < MaxParts
            && Random.value > 0.99f)
        {
            values.AddLast(addition);
        }
        else
        {
            var selectedNode = values.First;
            var randomIteration = Random.Range(0, values.Count);

            for (var i = 0; i < randomIteration; i++)
            {
                selectedNode = selectedNode.Next;
            }

            selectedNode.Value += addition;
        }

        // Recomputed after every change so legitimate updates stay valid.
        savedChecksum = Checksum();
    }

    public void Subtract(int subtraction)
    {
        Add(-subtraction);
    }

    // https://stackoverflow.com/questions/2389385/how-can-i-combine-two-hashes-in-c
    private int CombineHashCodes(int h1, int h2)
    {
        return (((h1 << 5) + h1) ^ h2);
    }
}
