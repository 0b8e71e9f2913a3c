/*
 * Builds an integer-keyed table that pairs each object with the handler meant to process it.
 * BuildBindings reads 205 members of the SourceSet it is given and asks each one for its key
 * through cix(). Under that key it stores a Binding holding the same member and a Handler wrapping
 * one fixed method. A caller holding a key can then reach, in one lookup, both the object that
 * produced the key and the method to run for it. Each call fills a new table and returns it, and
 * nothing is kept between calls.
 */
using QRCoder;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Windows.Forms;

internal sealed partial class LookupBuilder
{
    /// <summary>
    /// Returns a new dictionary on every call, built from the given SourceSet. All cix() values
    /// must be distinct, because Dictionary.Add throws ArgumentException on a key that is already
    /// present. Two members that report the same int therefore stop the build, and no table is
    /// returned. Keys are read once, during the build, and stored as plain ints. If a member would
    /// give a different cix() value later, a table already built still answers only to the value it
    /// had at build time.
    /// </summary>
    private static Dictionary<int, LookupBuilder.Binding> BuildBindings(SourceSet sources)
    {
        // The starting capacity of 256 exceeds the 205 entries added below, so the dictionary
        // never has to grow while it is filled. Up to 51 more lines can be added before the first
        // internal resize. A resize costs only time and changes no lookups.
        Dictionary<int, LookupBuilder.Binding> dictionary = new Dictionary<int, LookupBuilder.Binding>(256);
        // Every line uses one pattern: the member that supplies the key is the same member placed
        // in the Binding, so a lookup returns the object that produced the key. Example: if
        // sources.cvq.cix() gives some value k, then dictionary[k] yields a Binding whose source
        // is sources.cvq and whose handler wraps bri. The method is static, so every method group
        // named here must be a static method. As a result, no handler is tied to a LookupBuilder
        // instance.
        dictionary.Add(sources.cvq.cix(), new LookupBuilder.Binding(sources.cvq, new LookupBuilder.Handler(bri)));
        dictionary.Add(sources.cve.cix(), new LookupBuilder.Binding(sources.cve, new LookupBuilder.Handler(blc)));
        dictionary.Add(sources.cwe.cix(), new LookupBuilder.Binding(sources.cwe, new LookupBuilder.Handler(bsv)));
        dictionary.Add(sources.csw.cix(), new LookupBuilder.Binding(sources.csw, new LookupBuilder.Handler(brp)));
        dictionary.Add(sources.dad.cix(), new LookupBuilder.Binding(sources.dad, new LookupBuilder.Handler(bsd)));
        dictionary.Add(sources.cxg.cix(), new LookupBuilder.Binding(sources.cxg, new LookupBuilder.Handler(bnz)));
        dictionary.Add(sources.cwz.cix(), new LookupBuilder.Binding(sources.cwz, new LookupBuilder.Handler(bmw)));
        dictionary.Add(sources.cxo.cix(), new LookupBuilder.Binding(sources.cxo, new LookupBuilder.Handler(bta)));
        dictionary.Add(sources.czv.cix(), new LookupBuilder.Binding(sources.czv, new LookupBuilder.Handler(btl)));
        dictionary.Add(sources.cth.cix(), new LookupBuilder.Binding(sources.cth, new LookupBuilder.Handler(bql)));
        dictionary.Add(sources.cyv.cix(), new LookupBuilder.Binding(sources.cyv, new LookupBuilder.Handler(bmc)));
        dictionary.Add(sources.cun.cix(), new LookupBuilder.Binding(sources.cun, new LookupBuilder.Handler(bui)));
        dictionary.Add(sources.czt.cix(), new LookupBuilder.Binding(sources.czt, new LookupBuilder.Handler(bms)));
        dictionary.Add(sources.cue.cix(), new LookupBuilder.Binding(sources.cue, new LookupBuilder.Handler(bjg)));
        dictionary.Add(sources.daj.cix(), new LookupBuilder.Binding(sources.daj, new LookupBuilder.Handler(bjs)));
        dictionary.Add(sources.cvm.cix(), new LookupBuilder.Binding(sources.cvm, new LookupBuilder.Handler(bkn)));
        dictionary.Add(sources.cvo.cix(), new LookupBuilder.Binding(sources.cvo, new LookupBuilder.Handler(bpk)));
        dictionary.Add(sources.cwr.cix(), new LookupBuilder.Binding(sources.cwr, new LookupBuilder.Handler(bmx)));
        // When editing a line, keep the two occurrences of the member identical. If the key came
        // from one member and the Binding held another, the key would lead to an object that did
        // not produce it. The handler would then be given data that belongs to a different key.
        dictionary.Add(sources.dai.cix(), new LookupBuilder.Binding(sources.dai, new LookupBuilder.Handler(btr)));
        dictionary.Add(sources.cxz.cix(), new LookupBuilder.Binding(sources.cxz, new LookupBuilder.Handler(bvq)));
        dictionary.Add(sources.csq.cix(), new LookupBuilder.Binding(sources.csq, new LookupBuilder.Handler(bua)));
        dictionary.Add(sources.cxv.cix(), new LookupBuilder.Binding(sources.cxv, new LookupBuilder.Handler(bpl)));
        dictionary.Add(sources.csr.cix(), new LookupBuilder.Binding(sources.csr, new LookupBuilder.Handler(bnn)));
        dictionary.Add(sources.cxk.cix(), new LookupBuilder.Binding(sources.cxk, new LookupBuilder.Handler(bro)));
        dictionary.Add(sources.cww.cix(), new LookupBuilder.Binding(sources.cww, new LookupBuilder.Handler(bkz)));
        dictionary.Add(sources.cty.cix(), new LookupBuilder.Binding(sources.cty, new LookupBuilder.Handler(bvn)));
        dictionary.Add(sources.cuq.cix(), new LookupBuilder.Binding(sources.cuq, new LookupBuilder.Handler(blm)));
        dictionary.Add(sources.cwk.cix(), new LookupBuilder.Binding(sources.cwk, new LookupBuilder.Handler(biv)));
        // Any cix() call, Binding constructor or Handler construction that throws ends the method
        // before the return. The partly filled dictionary is only a local variable, so it is
        // dropped with the exception. Callers therefore never receive a table with some of these
        // entries missing.
        dictionary.Add(sources.cuy.cix(), new LookupBuilder.Binding(sources.cuy, new LookupBuilder.Handler(blj)));
        dictionary.Add(sources.cye.cix(), new LookupBuilder.Binding(sources.cye, new LookupBuilder.Handler(bsq)));
        dictionary.Add(sources.cvh.cix(), new LookupBuilder.Binding(sources.cvh, new LookupBuilder.Handler(bmh)));
        dictionary.Add(sources.cvu.cix(), new LookupBuilder.Binding(sources.cvu, new LookupBuilder.Handler(bkp)));
        dictionary.Add(sources.cwp.cix(), new LookupBuilder.Binding(sources.cwp, new LookupBuilder.Handler(bth)));
        dictionary.Add(sources.ctw.cix(), new LookupBuilder.Binding(sources.ctw, new LookupBuilder.Handler(bmn)));
        dictionary.Add(sources.dan.cix(), new LookupBuilder.Binding(sources.dan, new LookupBuilder.Handler(bqz)));
        dictionary.Add(sources.csj.cix(), new LookupBuilder.Binding(sources.csj, new LookupBuilder.Handler(bvk)));
        dictionary.Add(sources.cyl.cix(), new LookupBuilder.Binding(sources.cyl, new LookupBuilder.Handler(bnm)));
        dictionary.Add(sources.cyi.cix(), new LookupBuilder.Binding(sources.cyi, new LookupBuilder.Handler(bsi)));
        // The order of the Add calls does not decide which handler a key reaches, because a lookup
        // goes by key alone. Order matters only when two members share a key. The earlier line is
        // stored first, and the later duplicate is the one that throws.
        dictionary.Add(sources.dag.cix(), new LookupBuilder.Binding(sources.dag, new LookupBuilder.Handler(bmb)));
        dictionary.Add(sources.cwl.cix(), new LookupBuilder.Binding(sources.cwl, new LookupBuilder.Handler(bjp)));
        dictionary.Add(sources.cxq.cix(), new LookupBuilder.Binding(sources.cxq, new LookupBuilder.Handler(bru)));
        dictionary.Add(sources.cta.cix(), new LookupBuilder.Binding(sources.cta, new LookupBuilder.Handler(bqg)));
        dictionary.Add(sources.cwm.cix(), new LookupBuilder.Binding(sources.cwm, new LookupBuilder.Handler(bkv)));
        dictionary.Add(sources.cup.cix(), new LookupBuilder.Binding(sources.cup, new LookupBuilder.Handler(bvd)));
        dictionary.Add(sources.cxs.cix(), new LookupBuilder.Binding(sources.cxs, new LookupBuilder.Handler(brl)));
        dictionary.Add(sources.cur.cix(), new LookupBuilder.Binding(sources.cur, new LookupBuilder.Handler(bqo)));
        dictionary.Add(sources.cui.cix(), new LookupBuilder.Binding(sources.cui, new LookupBuilder.Handler(bqk)));
        dictionary.Add(sources.cvv.cix(), new LookupBuilder.Binding(sources.cvv, new LookupBuilder.Handler(bry)));
        // The key type is int, so Dictionary compares keys by numeric value alone. Two different
        // members collide whenever their cix() values are equal, even though the objects
        // themselves are distinct.
        dictionary.Add(sources.czm.cix(), new LookupBuilder.Binding(sources.czm, new LookupBuilder.Handler(bml)));
        dictionary.Add(sources.ctu.cix(), new LookupBuilder.Binding(sources.ctu, new LookupBuilder.Handler(bvs)));
        dictionary.Add(sources.cuz.cix(), new LookupBuilder.Binding(sources.cuz, new LookupBuilder.Handler(brf)));
        dictionary.Add(sources.cul.cix(), new LookupBuilder.Binding(sources.cul, new LookupBuilder.Handler(bjt)));
        dictionary.Add(sources.cum.cix(), new LookupBuilder.Binding(sources.cum, new LookupBuilder.Handler(bjf)));
        dictionary.Add(sources.ctj.cix(), new LookupBuilder.Binding(sources.ctj, new LookupBuilder.Handler(bks)));
        dictionary.Add(sources.csz.cix(), new LookupBuilder.Binding(sources.csz, new LookupBuilder.Handler(bvj)));
        dictionary.Add(sources.cyk.cix(), new LookupBuilder.Binding(sources.cyk, new LookupBuilder.Handler(btn)));
        dictionary.Add(sources.ctd.cix(), new LookupBuilder.Binding(sources.ctd, new LookupBuilder.Handler(bka)));
        dictionary.Add(sources.cxh.cix(), new LookupBuilder.Binding(sources.cxh, new LookupBuilder.Handler(bjx)));
        // Removing a line takes its key out of the table entirely. A later lookup with that key
        // through the indexer throws KeyNotFoundException, while TryGetValue returns false.
        // Callers must treat an absent key as its own case, not as a default handler.
        dictionary.Add(sources.czi.cix(), new LookupBuilder.Binding(sources.czi, new LookupBuilder.Handler(biz)));
        dictionary.Add(sources.cwc.cix(), new LookupBuilder.Binding(sources.cwc, new LookupBuilder.Handler(bvz)));
        dictionary.Add(sources.czu.cix(), new LookupBuilder.Binding(sources.czu, new LookupBuilder.Handler(bsb)));
        dictionary.Add(sources.cvz.cix(), new LookupBuilder.Binding(sources.cvz, new LookupBuilder.Handler(boi)));
        dictionary.Add(sources.daa.cix(), new LookupBuilder.Binding(sources.daa, new LookupBuilder.Handler(bvp)));
        dictionary.Add(sources.cvy.cix(), new LookupBuilder.Binding(sources.cvy, new LookupBuilder.Handler(bip)));
        dictionary.Add(sources.cyc.cix(), new LookupBuilder.Binding(sources.cyc, new LookupBuilder.Handler(bnq)));
        dictionary.Add(sources.ctb.cix(), new LookupBuilder.Binding(sources.ctb, new LookupBuilder.Handler(bsg)));
        dictionary.Add(sources.cwy.cix(), new LookupBuilder.Binding(sources.cwy, new LookupBuilder.Handler(bum)));
        dictionary.Add(sources.csk.cix(), new LookupBuilder.Binding(sources.csk, new LookupBuilder.Handler(bjb)));
        // To add a mapping, append a line of the same shape with a SourceSet member whose cix()
        // value is not used by any other line here. Give it the handler method that should run for
        // it. Every added line is also one more cix() call made during each build.
        dictionary.Add(sources.czs.cix(), new LookupBuilder.Binding(sources.czs, new LookupBuilder.Handler(bos)));
        dictionary.Add(sources.ctz.cix(), new LookupBuilder.Binding(sources.ctz, new LookupBuilder.Handler(bmy)));
        dictionary.Add(sources.cst.cix(), new LookupBuilder.Binding(sources.cst, new LookupBuilder.Handler(bjv)));
        dictionary.Add(sources.ctf.cix(), new LookupBuilder.Binding(sources.ctf, new LookupBuilder.Handler(blh)));
        dictionary.Add(sources.cze.cix(), new LookupBuilder.Binding(sources.cze, new LookupBuilder.Handler(bsl)));
        dictionary.Add(sources.cyn.cix(), new LookupBuilder.Binding(sources.cyn, new LookupBuilder.Handler(btg)));
        dictionary.Add(sources.cte.cix(), new LookupBuilder.Binding(sources.cte, new LookupBuilder.Handler(blv)));
        dictionary.Add(sources.cxn.cix(), new LookupBuilder.Binding(sources.cxn, new LookupBuilder.Handler(bkt)));
        dictionary.Add(sources.cxu.cix(), new LookupBuilder.Binding(sources.cxu, new LookupBuilder.Handler(bsm)));
        dictionary.Add(sources.cux.cix(), new LookupBuilder.Binding(sources.cux, new LookupBuilder.Handler(bqe)));
        // Handlers are stored as method references, not as results. Nothing in this table runs a
        // handler while the table is built; each one runs only when a caller retrieves its Binding
        // and invokes it.
        dictionary.Add(sources.cud.cix(), new LookupBuilder.Binding(sources.cud, new LookupBuilder.Handler(brw)));
        dictionary.Add(sources.cyb.cix(), new LookupBuilder.Binding(sources.cyb, new LookupBuilder.Handler(bwa)));
        dictionary.Add(sources.ctr.cix(), new LookupBuilder.Binding(sources.ctr, new LookupBuilder.Handler(bub)));
        dictionary.Add(sources.czg.cix(), new LookupBuilder.Binding(sources.czg, new LookupBuilder.Handler(bix)));
        dictionary.Add(sources.cwf.cix(), new LookupBuilder.Binding(sources.cwf, new LookupBuilder.Handler(bnh)));
        dictionary.Add(sources.dab.cix(), new LookupBuilder.Binding(sources.dab, new LookupBuilder.Handler(bvm)));
        dictionary.Add(sources.cvr.cix(), new LookupBuilder.Binding(sources.cvr, new LookupBuilder.Handler(bvb)));
        dictionary.Add(sources.cuw.cix(), new LookupBuilder.Binding(sources.cuw, new LookupBuilder.Handler(bjj)));
        dictionary.Add(sources.cxp.cix(), new LookupBuilder.Binding(sources.cxp, new LookupBuilder.Handler(bom)));
        dictionary.Add(sources.czq.cix(), new LookupBuilder.Binding(sources.czq, new LookupBuilder.Handler(bqj)));
        // Because cix() runs for every member on each call, the cost of a build grows with the
        // number of lines and with whatever cix() does. Callers that need the table often can keep
        // the returned dictionary instead of rebuilding it.
        dictionary.Add(sources.cwq.cix(), new LookupBuilder.Binding(sources.cwq, new LookupBuilder.Handler(bjz)));
        dictionary.Add(sources.cxb.cix(), new LookupBuilder.Binding(sources.cxb, new LookupBuilder.Handler(btq)));
        dictionary.Add(sources.csn.cix(), new LookupBuilder.Binding(sources.csn, new LookupBuilder.Handler(bkc)));
        dictionary.Add(sources.ctn.cix(), new LookupBuilder.Binding(sources.ctn, new LookupBuilder.Handler(bjq)));
        dictionary.Add(sources.cyt.cix(), new LookupBuilder.Binding(sources.cyt, new LookupBuilder.Handler(bpd)));
        dictionary.Add(sources.daf.cix(), new LookupBuilder.Binding(sources.daf, new LookupBuilder.Handler(bmm)));
        dictionary.Add(sources.cvf.cix(), new LookupBuilder.Binding(sources.cvf, new LookupBuilder.Handler(bij)));
        dictionary.Add(sources.cxe.cix(), new LookupBuilder.Binding(sources.cxe, new LookupBuilder.Handler(bmg)));
        dictionary.Add(sources.cwg.cix(), new LookupBuilder.Binding(sources.cwg, new LookupBuilder.Handler(bji)));
        dictionary.Add(sources.ctx.cix(), new LookupBuilder.Binding(sources.ctx, new LookupBuilder.Handler(ble)));
        // A single key selects exactly one Binding, so a caller can route on the int alone. The
        // method names wrapped by the handlers carry no order or ranking among themselves.
        dictionary.Add(sources.csv.cix(), new LookupBuilder.Binding(sources.csv, new LookupBuilder.Handler(bug)));
        dictionary.Add(sources.cts.cix(), new LookupBuilder.Binding(sources.cts, new LookupBuilder.Handler(bog)));
        dictionary.Add(sources.cua.cix(), new LookupBuilder.Binding(sources.cua, new LookupBuilder.Handler(bse)));
        dictionary.Add(sources.csl.cix(), new LookupBuilder.Binding(sources.csl, new LookupBuilder.Handler(bqn)));
        dictionary.Add(sources.cvw.cix(), new LookupBuilder.Binding(sources.cvw, new LookupBuilder.Handler(bju)));
        dictionary.Add(sources.czk.cix(), new LookupBuilder.Binding(sources.czk, new LookupBuilder.Handler(bnl)));
        dictionary.Add(sources.cza.cix(), new LookupBuilder.Binding(sources.cza, new LookupBuilder.Handler(brt)));
        dictionary.Add(sources.dak.cix(), new LookupBuilder.Binding(sources.dak, new LookupBuilder.Handler(bpr)));
        dictionary.Add(sources.cvi.cix(), new LookupBuilder.Binding(sources.cvi, new LookupBuilder.Handler(bto)));
        dictionary.Add(sources.czp.cix(), new LookupBuilder.Binding(sources.czp, new LookupBuilder.Handler(bqb)));
        // The members read here come straight from the SourceSet argument. A table built from one
        // SourceSet therefore reflects that set's members, and building again from another set can
        // give other keys for the same handlers.
        dictionary.Add(sources.dal.cix(), new LookupBuilder.Binding(sources.dal, new LookupBuilder.Handler(bjm)));
        dictionary.Add(sources.csm.cix(), new LookupBuilder.Binding(sources.csm, new LookupBuilder.Handler(bqu)));
        dictionary.Add(sources.dac.cix(), new LookupBuilder.Binding(sources.dac, new LookupBuilder.Handler(boo)));
        dictionary.Add(sources.cxc.cix(), new LookupBuilder.Binding(sources.cxc, new LookupBuilder.Handler(bns)));
        dictionary.Add(sources.ctl.cix(), new LookupBuilder.Binding(sources.ctl, new LookupBuilder.Handler(bph)));
        dictionary.Add(sources.cug.cix(), new LookupBuilder.Binding(sources.cug, new LookupBuilder.Handler(bng)));
        dictionary.Add(sources.cwn.cix(), new LookupBuilder.Binding(sources.cwn, new LookupBuilder.Handler(buy)));
        dictionary.Add(sources.czo.cix(), new LookupBuilder.Binding(sources.czo, new LookupBuilder.Handler(bof)));
        dictionary.Add(sources.czl.cix(), new LookupBuilder.Binding(sources.czl, new LookupBuilder.Handler(bsp)));
        dictionary.Add(sources.dam.cix(), new LookupBuilder.Binding(sources.dam, new LookupBuilder.Handler(brm)));
        // Each key expression and its Binding read the same property or field twice, once for
        // cix() and once for the Binding argument. If reading that member could return different
        // objects on two reads, the stored source might not be the one that produced the key.
        dictionary.Add(sources.cvk.cix(), new LookupBuilder.Binding(sources.cvk, new LookupBuilder.Handler(bkj)));
        dictionary.Add(sources.ctp.cix(), new LookupBuilder.Binding(sources.ctp, new LookupBuilder.Handler(buj)));
        dictionary.Add(sources.cwb.cix(), new LookupBuilder.Binding(sources.cwb, new LookupBuilder.Handler(blw)));
        dictionary.Add(sources.cxm.cix(), new LookupBuilder.Binding(sources.cxm, new LookupBuilder.Handler(bne)));
        dictionary.Add(sources.cvx.cix(), new LookupBuilder.Binding(sources.cvx, new LookupBuilder.Handler(bqf)));
        dictionary.Add(sources.cus.cix(), new LookupBuilder.Binding(sources.cus, new LookupBuilder.Handler(boz)));
        dictionary.Add(sources.dae.cix(), new LookupBuilder.Binding(sources.dae, new LookupBuilder.Handler(btv)));
        dictionary.Add(sources.csx.cix(), new LookupBuilder.Binding(sources.csx, new LookupBuilder.Handler(bqh)));
        dictionary.Add(sources.ctm.cix(), new LookupBuilder.Binding(sources.ctm, new LookupBuilder.Handler(bmo)));
        dictionary.Add(sources.cwi.cix(), new LookupBuilder.Binding(sources.cwi, new LookupBuilder.Handler(bsx)));
        // Every entry is created anew on each call. Tables from separate calls are therefore
        // separate dictionaries, and adding to or removing from one leaves the other unchanged.
        dictionary.Add(sources.cxl.cix(), new LookupBuilder.Binding(sources.cxl, new LookupBuilder.Handler(bkq)));
        dictionary.Add(sources.cvc.cix(), new LookupBuilder.Binding(sources.cvc, new LookupBuilder.Handler(bvh)));
        dictionary.Add(sources.cys.cix(), new LookupBuilder.Binding(sources.cys, new LookupBuilder.Handler(bpj)));
        dictionary.Add(sources.dao.cix(), new LookupBuilder.Binding(sources.dao, new LookupBuilder.Handler(btk)));
        dictionary.Add(sources.cuf.cix(), new LookupBuilder.Binding(sources.cuf, new LookupBuilder.Handler(buq)));
        dictionary.Add(sources.cvd.cix(), new LookupBuilder.Binding(sources.cvd, new LookupBuilder.Handler(bsr)));
        dictionary.Add(sources.cwv.cix(), new LookupBuilder.Binding(sources.cwv, new LookupBuilder.Handler(bwb)));
        dictionary.Add(sources.cym.cix(), new LookupBuilder.Binding(sources.cym, new LookupBuilder.Handler(boj)));
        dictionary.Add(sources.cxf.cix(), new LookupBuilder.Binding(sources.cxf, new LookupBuilder.Handler(biq)));
        dictionary.Add(sources.cyg.cix(), new LookupBuilder.Binding(sources.cyg, new LookupBuilder.Handler(bpq)));
        // The wrapped method names follow no sorted order, and neither do the member names.
        // Finding the handler for a given member means searching for that member's line. Keeping
        // one line per member, with no member repeated, keeps that search unambiguous.
        dictionary.Add(sources.cut.cix(), new LookupBuilder.Binding(sources.cut, new LookupBuilder.Handler(bqq)));
        dictionary.Add(sources.cxa.cix(), new LookupBuilder.Binding(sources.cxa, new LookupBuilder.Handler(bmf)));
        dictionary.Add(sources.ctt.cix(), new LookupBuilder.Binding(sources.ctt, new LookupBuilder.Handler(bvw)));
        dictionary.Add(sources.czw.cix(), new LookupBuilder.Binding(sources.czw, new LookupBuilder.Handler(bke)));
        dictionary.Add(sources.cws.cix(), new LookupBuilder.Binding(sources.cws, new LookupBuilder.Handler(bpe)));
        dictionary.Add(sources.cvt.cix(), new LookupBuilder.Binding(sources.cvt, new LookupBuilder.Handler(bjr)));
        dictionary.Add(sources.cuh.cix(), new LookupBuilder.Binding(sources.cuh, new LookupBuilder.Handler(bpy)));
        dictionary.Add(sources.cyq.cix(), new LookupBuilder.Binding(sources.cyq, new LookupBuilder.Handler(brs)));
        dictionary.Add(sources.cuu.cix(), new LookupBuilder.Binding(sources.cuu, new LookupBuilder.Handler(bmt)));
        dictionary.Add(sources.cxr.cix(), new LookupBuilder.Binding(sources.cxr, new LookupBuilder.Handler(bsy)));
        // Counting the Add calls from the first to the last gives 205. This number must stay at or
        // below the capacity for the build to finish without a resize, and every key must stay
        // distinct for it to finish at all.
        dictionary.Add(sources.cyj.cix(), new LookupBuilder.Binding(sources.cyj, new LookupBuilder.Handler(bvt)));
        dictionary.Add(sources.czj.cix(), new LookupBuilder.Binding(sources.czj, new LookupBuilder.Handler(bqi)));
        dictionary.Add(sources.cxw.cix(), new LookupBuilder.Binding(sources.cxw, new LookupBuilder.Handler(bou)));
        dictionary.Add(sources.cub.cix(), new LookupBuilder.Binding(sources.cub, new LookupBuilder.Handler(brc)));
        dictionary.Add(sources.csp.cix(), new LookupBuilder.Binding(sources.csp, new LookupBuilder.Handler(bss)));
        dictionary.Add(sources.ctk.cix(), new LookupBuilder.Binding(sources.ctk, new LookupBuilder.Handler(bma)));
        dictionary.Add(sources.ctv.cix(), new LookupBuilder.Binding(sources.ctv, new LookupBuilder.Handler(btj)));
        dictionary.Add(sources.cyz.cix(), new LookupBuilder.Binding(sources.cyz, new LookupBuilder.Handler(bme)));
        dictionary.Add(sources.czy.cix(), new LookupBuilder.Binding(sources.czy, new LookupBuilder.Handler(blt)));
        dictionary.Add(sources.cwo.cix(), new LookupBuilder.Binding(sources.cwo, new LookupBuilder.Handler(bqr)));
        // A handler method may only be listed here if it fits the signature that Handler requires.
        // Otherwise the new Handler(...) expression does not compile, so a mismatch cannot reach
        // run time.
        dictionary.Add(sources.czr.cix(), new LookupBuilder.Binding(sources.czr, new LookupBuilder.Handler(bup)));
        dictionary.Add(sources.cuv.cix(), new LookupBuilder.Binding(sources.cuv, new LookupBuilder.Handler(bnj)));
        dictionary.Add(sources.cwx.cix(), new LookupBuilder.Binding(sources.cwx, new LookupBuilder.Handler(bpa)));
        dictionary.Add(sources.cxd.cix(), new LookupBuilder.Binding(sources.cxd, new LookupBuilder.Handler(bsf)));
        dictionary.Add(sources.cvp.cix(), new LookupBuilder.Binding(sources.cvp, new LookupBuilder.Handler(bir)));
        dictionary.Add(sources.cti.cix(), new LookupBuilder.Binding(sources.cti, new LookupBuilder.Handler(bty)));
        dictionary.Add(sources.czc.cix(), new LookupBuilder.Binding(sources.czc, new LookupBuilder.Handler(bpu)));
        dictionary.Add(sources.cyw.cix(), new LookupBuilder.Binding(sources.cyw, new LookupBuilder.Handler(bin)));
        dictionary.Add(sources.cvn.cix(), new LookupBuilder.Binding(sources.cvn, new LookupBuilder.Handler(btp)));
        dictionary.Add(sources.cyd.cix(), new LookupBuilder.Binding(sources.cyd, new LookupBuilder.Handler(bls)));
        // Which handler a member gets is decided only by the method named on its line. No rule
        // derives one from the other, so the pairing can only be changed by editing that line.
        dictionary.Add(sources.ctg.cix(), new LookupBuilder.Binding(sources.ctg, new LookupBuilder.Handler(btt)));
        dictionary.Add(sources.cwh.cix(), new LookupBuilder.Binding(sources.cwh, new LookupBuilder.Handler(bmq)));
        dictionary.Add(sources.cxx.cix(), new LookupBuilder.Binding(sources.cxx, new LookupBuilder.Handler(bts)));
        dictionary.Add(sources.cto.cix(), new LookupBuilder.Binding(sources.cto, new LookupBuilder.Handler(boc)));
        dictionary.Add(sources.czf.cix(), new LookupBuilder.Binding(sources.czf, new LookupBuilder.Handler(bvl)));
        dictionary.Add(sources.czz.cix(), new LookupBuilder.Binding(sources.czz, new LookupBuilder.Handler(bpg)));
        dictionary.Add(sources.cyy.cix(), new LookupBuilder.Binding(sources.cyy, new LookupBuilder.Handler(blr)));
        dictionary.Add(sources.cva.cix(), new LookupBuilder.Binding(sources.cva, new LookupBuilder.Handler(bsw)));
        dictionary.Add(sources.cxy.cix(), new LookupBuilder.Binding(sources.cxy, new LookupBuilder.Handler(bje)));
        dictionary.Add(sources.czn.cix(), new LookupBuilder.Binding(sources.czn, new LookupBuilder.Handler(bnr)));
        // Keys from cix() can be any int, including zero or negative values. Dictionary accepts
        // all of them, so the only constraint is that no two are equal.
        dictionary.Add(sources.cvs.cix(), new LookupBuilder.Binding(sources.cvs, new LookupBuilder.Handler(bqp)));
        dictionary.Add(sources.cyo.cix(), new LookupBuilder.Binding(sources.cyo, new LookupBuilder.Handler(bkd)));
        dictionary.Add(sources.czh.cix(), new LookupBuilder.Binding(sources.czh, new LookupBuilder.Handler(biu)));
        dictionary.Add(sources.cyx.cix(), new LookupBuilder.Binding(sources.cyx, new LookupBuilder.Handler(bnx)));
        dictionary.Add(sources.cso.cix(), new LookupBuilder.Binding(sources.cso, new LookupBuilder.Handler(bod)));
        dictionary.Add(sources.cyh.cix(), new LookupBuilder.Binding(sources.cyh, new LookupBuilder.Handler(bqd)));
        dictionary.Add(sources.czx.cix(), new LookupBuilder.Binding(sources.czx, new LookupBuilder.Handler(bnu)));
        dictionary.Add(sources.cwj.cix(), new LookupBuilder.Binding(sources.cwj, new LookupBuilder.Handler(bux)));
        dictionary.Add(sources.cuk.cix(), new LookupBuilder.Binding(sources.cuk, new LookupBuilder.Handler(brn)));
        dictionary.Add(sources.cwt.cix(), new LookupBuilder.Binding(sources.cwt, new LookupBuilder.Handler(bsj)));
        // Near the end of the list, the same duplicate-key rule holds as at the start. A member
        // added late that repeats an earlier key makes the whole build throw at its own Add call,
        // after all earlier entries were already added.
        dictionary.Add(sources.cvb.cix(), new LookupBuilder.Binding(sources.cvb, new LookupBuilder.Handler(bjd)));
        dictionary.Add(sources.cwu.cix(), new LookupBuilder.Binding(sources.cwu, new LookupBuilder.Handler(bky)));
        dictionary.Add(sources.cxj.cix(), new LookupBuilder.Binding(sources.cxj, new LookupBuilder.Handler(bih)));
        dictionary.Add(sources.cwd.cix(), new LookupBuilder.Binding(sources.cwd, new LookupBuilder.Handler(bnv)));
        dictionary.Add(sources.cuj.cix(), new LookupBuilder.Binding(sources.cuj, new LookupBuilder.Handler(bov)));
        dictionary.Add(sources.cuc.cix(), new LookupBuilder.Binding(sources.cuc, new LookupBuilder.Handler(blq)));
        dictionary.Add(sources.cvl.cix(), new LookupBuilder.Binding(sources.cvl, new LookupBuilder.Handler(bld)));
        dictionary.Add(sources.czb.cix(), new LookupBuilder.Binding(sources.czb, new LookupBuilder.Handler(brj)));
        dictionary.Add(sources.cyu.cix(), new LookupBuilder.Binding(sources.cyu, new LookupBuilder.Handler(bti)));
        dictionary.Add(sources.csi.cix(), new LookupBuilder.Binding(sources.csi, new LookupBuilder.Handler(blk)));
        // These last pairings follow the same pattern as every line above. Whether a given member
        // appears near the top or the bottom has no effect on lookups.
        dictionary.Add(sources.cuo.cix(), new LookupBuilder.Binding(sources.cuo, new LookupBuilder.Handler(btm)));
        dictionary.Add(sources.czd.cix(), new LookupBuilder.Binding(sources.czd, new LookupBuilder.Handler(bvg)));
        dictionary.Add(sources.css.cix(), new LookupBuilder.Binding(sources.css, new LookupBuilder.Handler(bul)));
        dictionary.Add(sources.cvg.cix(), new LookupBuilder.Binding(sources.cvg, new LookupBuilder.Handler(bkw)));
        dictionary.Add(sources.cyr.cix(), new LookupBuilder.Binding(sources.cyr, new LookupBuilder.Handler(bim)));
        dictionary.Add(sources.csy.cix(), new LookupBuilder.Binding(sources.csy, new LookupBuilder.Handler(biw)));
        // After this final Add the table holds all 205 entries, and no further change is made
        // before it is returned.
        dictionary.Add(sources.ctc.cix(), new LookupBuilder.Binding(sources.ctc, new LookupBuilder.Handler(brx)));
        // The caller receives the only reference to this dictionary, since BuildBindings stores it
        // nowhere else. The caller therefore decides whether the table is kept, shared or rebuilt.
        return dictionary;
    }
}
