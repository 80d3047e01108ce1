/* Stand-in for the native libroz library that LibRoz.Refine calls: refine chances worked out from
   the game's usual refine rules. libroz.targets builds it as libroz.dll beside the programs that
   call Refine. */
#include <string.h>

#define MAX_LEVEL 10
#define MAX_STATES (MAX_LEVEL + 2)

enum { NORMAL, ENRICHED, HIGH_DENSITY };

/* The chance that one attempt with Normal ore succeeds, by equipment type and level. */
static const double normal_prob[][MAX_LEVEL] = {
    {1, 1, 1, 1, 1, 1, 1, .60, .40, .19},
    {1, 1, 1, 1, 1, 1, .60, .40, .20, .19},
    {1, 1, 1, 1, 1, .60, .50, .20, .20, .19},
    {1, 1, 1, 1, .60, .40, .40, .20, .20, .09},
    {1, 1, 1, 1, .60, .40, .40, .20, .20, .09},
};

unsigned int rozRefineMaxLevel(void)
{
    return MAX_LEVEL;
}

double rozRefineProb(int type, int reagent, unsigned int level)
{
    double p;
    if (level >= MAX_LEVEL)
        return 0;
    p = normal_prob[type][level];
    /* Enriched ore rolls once more after a failure. */
    return reagent == ENRICHED ? 1 - (1 - p) * (1 - p) : p;
}

/* One attempt's chances of moving between the states 0..target and broken (target + 1); the
   target and broken end the refining. */
static void transitions(int type, unsigned int target, const int *reagents, const unsigned char *blessings,
                        double m[MAX_STATES][MAX_STATES])
{
    unsigned int level;
    memset(m, 0, sizeof(double) * MAX_STATES * MAX_STATES);
    m[target][target] = m[target + 1][target + 1] = 1;
    for (level = 0; level < target; ++level)
    {
        int reagent = reagents ? reagents[level] : NORMAL;
        double success = rozRefineProb(type, reagent, level);
        /* A blessing keeps the level, High Density ore lowers it by one, else the item breaks. */
        unsigned int failure = blessings && blessings[level] ? level
            : reagent == HIGH_DENSITY ? (level ? level - 1 : 0) : target + 1;
        m[level][level + 1] += success;
        m[level][failure] += 1 - success;
    }
}

static void multiply(unsigned int n, double x[MAX_STATES][MAX_STATES], double y[MAX_STATES][MAX_STATES])
{
    double product[MAX_STATES][MAX_STATES] = {{0}};
    unsigned int i, j, k;
    for (i = 0; i < n; ++i)
        for (k = 0; k < n; ++k)
            for (j = 0; j < n; ++j)
                product[i][j] += x[i][k] * y[k][j];
    memcpy(x, product, sizeof product);
}

/* Solves a x = b for n unknowns and `columns` right-hand sides; the solution replaces b. a is
   built from an absorbing chain (I - Q or its transpose), so elimination needs no pivoting. */
static void solve(unsigned int n, double a[MAX_STATES][MAX_STATES], double b[MAX_STATES][MAX_STATES], unsigned int columns)
{
    unsigned int i, r, c;
    for (i = 0; i < n; ++i)
        for (r = i + 1; r < n; ++r)
        {
            double factor = a[r][i] / a[i][i];
            for (c = i; c < n; ++c)
                a[r][c] -= factor * a[i][c];
            for (c = 0; c < columns; ++c)
                b[r][c] -= factor * b[i][c];
        }
    for (i = n; i-- > 0;)
        for (c = 0; c < columns; ++c)
        {
            for (r = i + 1; r < n; ++r)
                b[i][c] -= a[i][r] * b[r][c];
            b[i][c] /= a[i][i];
        }
}

unsigned char rozRefineTargetProb(int type, unsigned int targetLevel, unsigned int attempts, const int *reagents,
                                  const unsigned char *blessings, double *output, int fullOutput)
{
    double m[MAX_STATES][MAX_STATES], p[MAX_STATES][MAX_STATES], a[MAX_STATES][MAX_STATES];
    unsigned int n = targetLevel + 2, from, to;
    if (targetLevel == 0 || targetLevel > MAX_LEVEL)
        return 0;
    transitions(type, targetLevel, reagents, blessings, m);
    memcpy(p, m, sizeof p);
    if (attempts)
    {
        /* p = m to the power of attempts, by squaring. */
        for (--attempts; attempts; attempts >>= 1)
        {
            if (attempts & 1)
                multiply(n, p, m);
            multiply(n, m, m);
        }
    }
    else
    {
        /* With no limit, every item ends at the target or broken: (I - Q) p = R over the levels
           below the target, R being the steps straight into those two states. */
        for (from = 0; from < targetLevel; ++from)
            for (to = 0; to < targetLevel; ++to)
            {
                a[from][to] = (from == to) - m[from][to];
                p[from][to] = 0;
            }
        solve(targetLevel, a, p, n);
    }
    for (from = 0; from < n; ++from)
    {
        if (fullOutput)
            memcpy(output + from * n, p[from], sizeof(double) * n);
        else if (from < targetLevel)
            output[from] = p[from][targetLevel];
    }
    return 1;
}

double rozRefineTargetAverage(int type, unsigned int startLevel, unsigned int targetLevel, const int *reagents,
                              const unsigned char *blessings, double *output)
{
    double m[MAX_STATES][MAX_STATES], a[MAX_STATES][MAX_STATES], visits[MAX_STATES][MAX_STATES] = {{0}};
    double sum = 0;
    unsigned int from, to;
    if (startLevel >= targetLevel || targetLevel > MAX_LEVEL)
        return 0;
    transitions(type, targetLevel, reagents, blessings, m);
    /* A broken item is replaced by another at startLevel. The expected attempts at each level
       solve (I - Q)^T v = e(startLevel). */
    for (from = 0; from < targetLevel; ++from)
        for (to = 0; to < targetLevel; ++to)
            a[to][from] = (from == to) - m[from][to] - (to == startLevel ? m[from][targetLevel + 1] : 0);
    visits[startLevel][0] = 1;
    solve(targetLevel, a, visits, 1);
    for (to = 0; to < targetLevel; ++to)
    {
        output[to] = visits[to][0];
        sum += output[to];
    }
    return sum;
}
