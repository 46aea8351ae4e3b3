// Not Unity API: the geometry behind the stand-in's physics. Every collider is a convex "core" (a point, a segment,
// a box, or a half-space below a plane) grown by a radius; distances come from closed forms or GJK, in doubles.
using System;

namespace UnityEngine.StandInPhysics {
    internal struct V {
        public double x, y, z;
        public V(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
        public V(Vector3 v) { x = v.x; y = v.y; z = v.z; }
        public static V operator +(V a, V b) { return new V(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static V operator -(V a, V b) { return new V(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static V operator -(V a) { return new V(-a.x, -a.y, -a.z); }
        public static V operator *(V a, double d) { return new V(a.x * d, a.y * d, a.z * d); }
        public static double Dot(V a, V b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
        public double Sqr { get { return x * x + y * y + z * z; } }
        public double Len { get { return Math.Sqrt(Sqr); } }
        public Vector3 F { get { return new Vector3((float)x, (float)y, (float)z); } }
    }

    internal enum Core { Point, Segment, Box, Plane }

    // A collider in world space: the core (c = point / box centre / plane point, p-q = segment, ax/ay/az = box
    // half axes) and the radius around it.
    internal struct Shape {
        public Core kind;
        public V c, p, q, ax, ay, az;
        public double r;

        public V Centre { get { return kind == Core.Segment ? (p + q) * 0.5 : c; } }
        public Shape Moved(V d) { Shape s = this; s.c += d; s.p += d; s.q += d; return s; }

        public V Support(V d) {
            switch (kind) {
                case Core.Segment: return V.Dot(p, d) >= V.Dot(q, d) ? p : q;
                case Core.Box: return c + (V.Dot(d, ax) >= 0 ? ax : -ax) + (V.Dot(d, ay) >= 0 ? ay : -ay) + (V.Dot(d, az) >= 0 ? az : -az);
                default: return c;
            }
        }

        // The point of the core nearest to x; inside when x is strictly within a box or below a plane.
        public V Closest(V x, out bool inside) {
            inside = false;
            switch (kind) {
                case Core.Segment: {
                    V d = q - p; double l = d.Sqr;
                    return l < 1e-30 ? p : p + d * Math.Max(0, Math.Min(1, V.Dot(x - p, d) / l));
                }
                case Core.Box: {
                    V o = x - c, res = c; inside = true;
                    foreach (V a in new[] { ax, ay, az }) {
                        double l = a.Sqr, u = l < 1e-30 ? 0 : V.Dot(o, a) / l;
                        if (Math.Abs(u) >= 1) { inside = false; u = Math.Sign(u); }
                        res += a * u;
                    }
                    return res;
                }
                case Core.Plane:
                    inside = x.y < c.y;
                    return new V(x.x, c.y, x.z);
                default: return c;
            }
        }

        public Bounds Bounds() {
            if (kind == Core.Plane) return new UnityEngine.Bounds(c.F, new Vector3(2e5f, 0f, 2e5f));
            V lo, hi;
            if (kind == Core.Box) {
                V e = new V(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
                lo = c - e; hi = c + e;
            } else {
                V a = kind == Core.Segment ? p : c, b = kind == Core.Segment ? q : c;
                lo = new V(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
                hi = new V(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
            }
            V rr = new V(r, r, r);
            var bounds = new UnityEngine.Bounds();
            bounds.SetMinMax((lo - rr).F, (hi + rr).F);
            return bounds;
        }
    }

    // The result of a distance test: dist between the surfaces (negative when they overlap), n the unit direction from
    // a to b, pa/pb the nearest surface points. deep: the cores themselves overlap, so there is no usable direction.
    internal struct Contact {
        public double dist;
        public V n, pa, pb;
        public bool deep;
    }

    internal static class Geometry {
        static readonly V Down = new V(0, -1, 0);

        public static Contact Distance(Shape a, Shape b) {
            if (a.kind == Core.Plane && b.kind != Core.Plane) return Flip(Distance(b, a));
            V x, y; bool overlap;
            if (b.kind == Core.Plane) {
                x = a.kind == Core.Plane ? a.c : a.Support(Down);
                y = b.Closest(x, out overlap);
                overlap |= a.kind == Core.Plane;
            } else if (a.kind == Core.Point) {
                x = a.c; y = b.Closest(x, out overlap);
            } else if (b.kind == Core.Point) {
                y = b.c; x = a.Closest(y, out overlap);
            } else {
                overlap = !Gjk(a, b, out x, out y);
            }
            var res = new Contact();
            V d = y - x; double len = d.Len;
            if (overlap || len < 1e-12) { res.deep = true; res.dist = -a.r - b.r; res.pa = x; res.pb = y; return res; }
            res.n = d * (1 / len);
            res.dist = len - a.r - b.r;
            res.pa = x + res.n * a.r;
            res.pb = y - res.n * b.r;
            return res;
        }

        static Contact Flip(Contact c) { V t = c.pa; c.pa = c.pb; c.pb = t; c.n = -c.n; return c; }

        // Moves a along the unit direction dir until its surface is `gap` away from b's (conservative Newton steps on
        // the convex distance). Returns the travelled distance t, or false when b is not met within maxDist, when
        // the cores overlap at the start, or (skipOverlap) when the surfaces overlap at the start.
        public static bool Cast(Shape a, V dir, double maxDist, Shape b, double gap, bool skipOverlap, out double t, out Contact hit) {
            t = 0; hit = new Contact();
            for (int i = 0; i < 64; i++) {
                Contact prev = hit;
                hit = Distance(a.Moved(dir * t), b);
                if (hit.deep) { hit = prev; return i > 0; }
                if (i == 0 && skipOverlap && hit.dist < 0) return false;
                double slope = V.Dot(dir, hit.n);
                if (hit.dist - gap <= gap * 0.05) return slope > 1e-6 || i > 0;
                if (slope <= 1e-12) return false;
                t += (hit.dist - gap) / slope;
                if (t > maxDist) return false;
            }
            return true;
        }

        // GJK on the Minkowski difference a - b; false when the cores overlap.
        static bool Gjk(Shape a, Shape b, out V pa, out V pb) {
            var sa = new V[4]; var sb = new V[4]; var lam = new double[4];
            V dir = b.Centre - a.Centre;
            if (dir.Sqr < 1e-24) dir = new V(1, 0, 0);
            sa[0] = a.Support(dir); sb[0] = b.Support(-dir); lam[0] = 1;
            int n = 1;
            V v = sa[0] - sb[0];
            bool separated = true;
            for (int it = 0; it < 64; it++) {
                double vv = v.Sqr;
                if (vv < 1e-24) { separated = false; break; }
                V na = a.Support(-v), nb = b.Support(v), w = na - nb;
                if (vv - V.Dot(v, w) <= 1e-12 * vv) break;
                bool seen = false;
                for (int i = 0; i < n; i++) if ((sa[i] - sb[i] - w).Sqr < 1e-24) seen = true;
                if (seen) break;
                sa[n] = na; sb[n] = nb; n++;
                v = Reduce(sa, sb, lam, ref n);
                if (n == 4) { separated = false; break; }
                if (v.Sqr >= vv * (1 - 1e-14)) break;
            }
            pa = new V(); pb = new V();
            for (int i = 0; i < n; i++) { pa += sa[i] * lam[i]; pb += sb[i] * lam[i]; }
            return separated;
        }

        // Nearest point to the origin on the hull of the simplex w = sa - sb: tries every sub-simplex and keeps the
        // nearest whose projection lies inside it; the simplex is cut down to that sub-simplex.
        static V Reduce(V[] sa, V[] sb, double[] lam, ref int n) {
            var w = new V[n];
            for (int i = 0; i < n; i++) w[i] = sa[i] - sb[i];
            int bestMask = 0; double bestD = double.MaxValue; var bestLam = new double[4]; V best = new V();
            var l = new double[4];
            for (int mask = 1; mask < (1 << n); mask++) {
                int[] idx = new int[4]; int k = 0;
                for (int i = 0; i < n; i++) if ((mask & (1 << i)) != 0) idx[k++] = i;
                if (!Affine(w, idx, k, l)) continue;
                bool inside = true; V pt = new V();
                for (int j = 0; j < k; j++) { if (l[j] <= 0) inside = false; pt += w[idx[j]] * l[j]; }
                if (!inside) continue;
                double d = pt.Sqr;
                if (d < bestD) {
                    bestD = d; best = pt; bestMask = mask;
                    for (int j = 0; j < 4; j++) bestLam[j] = j < k ? l[j] : 0;
                }
            }
            var na = new V[4]; var nb = new V[4]; int m = 0;
            for (int i = 0; i < n; i++) if ((bestMask & (1 << i)) != 0) { na[m] = sa[i]; nb[m] = sb[i]; lam[m] = bestLam[m]; m++; }
            Array.Copy(na, sa, 4); Array.Copy(nb, sb, 4);
            n = m;
            return best;
        }

        // Barycentric weights of the point of the affine hull of w[idx[0..k)] nearest to the origin; false when degenerate.
        static bool Affine(V[] w, int[] idx, int k, double[] l) {
            if (k == 1) { l[0] = 1; return true; }
            int m = k - 1;
            var g = new double[3, 4];
            V w0 = w[idx[0]];
            for (int i = 0; i < m; i++) {
                V ei = w[idx[i + 1]] - w0;
                for (int j = 0; j < m; j++) g[i, j] = V.Dot(ei, w[idx[j + 1]] - w0);
                g[i, m] = -V.Dot(ei, w0);
            }
            double scale = 0;
            for (int i = 0; i < m; i++) scale = Math.Max(scale, g[i, i]);
            for (int col = 0; col < m; col++) {
                int piv = col;
                for (int r = col + 1; r < m; r++) if (Math.Abs(g[r, col]) > Math.Abs(g[piv, col])) piv = r;
                if (Math.Abs(g[piv, col]) <= 1e-12 * scale || scale == 0) return false;
                for (int c = 0; c <= m; c++) { double t = g[col, c]; g[col, c] = g[piv, c]; g[piv, c] = t; }
                for (int r = 0; r < m; r++) {
                    if (r == col) continue;
                    double f = g[r, col] / g[col, col];
                    for (int c = col; c <= m; c++) g[r, c] -= f * g[col, c];
                }
            }
            double sum = 0;
            for (int i = 0; i < m; i++) { l[i + 1] = g[i, m] / g[i, i]; sum += l[i + 1]; }
            l[0] = 1 - sum;
            return true;
        }
    }
}
