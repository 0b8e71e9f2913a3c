/// <summary>
/// Derives 32 bytes from a 32-byte key and a 16-byte input by mixing a 16-word state for 20 rounds.
/// The output keeps the mixed words that started as the constants and the input.
/// </summary>
internal sealed class SalsaCore
{
    internal static void HashBlock(byte[] output, int outputOffset, byte[] key, int keyOffset, byte[] nonce, int nonceOffset)
    {
        // The four fixed constants go into noo, nou, noz and npe. The key's eight words go into
        // nop to nos and npa to npd, and the input's four words into nov to noy.
        BlockState<uint> state;
        state.noo = 1634760805u;
        state.nop = BinaryAccess.npf(key, keyOffset);
        state.noq = BinaryAccess.npf(key, keyOffset + 4);
        state.nor = BinaryAccess.npf(key, keyOffset + 8);
        state.nos = BinaryAccess.npf(key, keyOffset + 12);
        state.nou = 857760878u;
        state.nov = BinaryAccess.npf(nonce, nonceOffset);
        state.now = BinaryAccess.npf(nonce, nonceOffset + 4);
        state.nox = BinaryAccess.npf(nonce, nonceOffset + 8);
        state.noy = BinaryAccess.npf(nonce, nonceOffset + 12);
        state.noz = 2036477234u;
        state.npa = BinaryAccess.npf(key, keyOffset + 16);
        state.npb = BinaryAccess.npf(key, keyOffset + 20);
        state.npc = BinaryAccess.npf(key, keyOffset + 24);
        state.npd = BinaryAccess.npf(key, keyOffset + 28);
        state.npe = 1797285236u;

        ArxMixer.MixRounds(out state, ref state, 20);

        // Writes eight 4-byte words, the mixed constant positions followed by the mixed input
        // positions, so output needs 32 bytes from outputOffset.
        BinaryAccess.npg(output, outputOffset, state.noo);
        BinaryAccess.npg(output, outputOffset + 4, state.nou);
        BinaryAccess.npg(output, outputOffset + 8, state.noz);
        BinaryAccess.npg(output, outputOffset + 12, state.npe);
        BinaryAccess.npg(output, outputOffset + 16, state.nov);
        BinaryAccess.npg(output, outputOffset + 20, state.now);
        BinaryAccess.npg(output, outputOffset + 24, state.nox);
        BinaryAccess.npg(output, outputOffset + 28, state.noy);
    }
}
