-- Stand-in for the ERP server's database (stubs/ServeurErp): not the real server's schema.
-- One table per fiche table, with the columns of Stockage.Colonnes plus id, societe_id and
-- version; child tables where the tree's own SQL reads them (Avertissements, MessagesSite); jsonb
-- for the other nested lists; then pieces, statement PDFs, photos, balances, e-mail imports,
-- secrets, accounts and tokens. Every fiche row carries its version (1 at insert, +1 at each
-- update, by trigger) and every change of a fiche, photo or import is announced by NOTIFY on the
-- channel of canal_notifications(), which the stand-in relays on GET evenements.

CREATE EXTENSION IF NOT EXISTS pgcrypto;

CREATE TABLE schema_version (numero integer NOT NULL);
INSERT INTO schema_version VALUES (3);

CREATE FUNCTION canal_notifications() RETURNS text LANGUAGE sql IMMUTABLE AS $$ SELECT 'telvavel' $$;

-- What Base.LireSession asks a database whose logins are PostgreSQL roles. The stand-in's logins
-- are rows of compte; these let that SQL run here all the same.
DO $$
DECLARE r text;
BEGIN
    FOREACH r IN ARRAY ARRAY['editeur', 'chantier', 'assistance'] LOOP
        IF NOT EXISTS (SELECT FROM pg_roles WHERE rolname = r) THEN
            EXECUTE format('CREATE ROLE %I NOLOGIN', r);
        END IF;
    END LOOP;
END $$;

-- Versions: the server owns them; a write sets them, whatever the row carried.
CREATE FUNCTION fiche_version() RETURNS trigger LANGUAGE plpgsql AS $$
BEGIN
    IF TG_OP = 'INSERT' THEN NEW.version := 1; ELSE NEW.version := OLD.version + 1; END IF;
    RETURN NEW;
END $$;

-- One notice per row written or deleted: {"table","id","societe_id","version"}, version -1 for a
-- deletion. TG_ARGV[0] names the company column (id for societe itself), TG_ARGV[1] the version
-- column, or 'sans' for the tables without versions (photo, import_email), which announce 0.
CREATE FUNCTION fiche_avis() RETURNS trigger LANGUAGE plpgsql AS $$
DECLARE
    r record;
    societe integer;
    v integer := 0;
BEGIN
    IF TG_OP = 'DELETE' THEN r := OLD; ELSE r := NEW; END IF;
    EXECUTE format('SELECT ($1).%I', TG_ARGV[0]) INTO societe USING r;
    IF TG_ARGV[1] <> 'sans' THEN
        IF TG_OP = 'DELETE' THEN v := -1; ELSE EXECUTE format('SELECT ($1).%I', TG_ARGV[1]) INTO v USING r; END IF;
    END IF;
    PERFORM pg_notify(canal_notifications(), json_build_object(
        'table', TG_TABLE_NAME, 'id', r.id, 'societe_id', societe, 'version', v)::text);
    RETURN NULL;
END $$;

-- Accounts ------------------------------------------------------------------------------------

CREATE TABLE client (
    id serial PRIMARY KEY,
    nom text NOT NULL,
    actif boolean NOT NULL DEFAULT true,
    modules text[],                 -- NULL: every module open
    adresse_import text             -- mailbox for the import by e-mail; NULL: none
);

CREATE TABLE societe (
    id serial PRIMARY KEY,
    version integer NOT NULL DEFAULT 1,
    client_id integer NOT NULL REFERENCES client,
    nom text NOT NULL DEFAULT '',
    autres_noms text NOT NULL DEFAULT '',
    numero_fiscal text NOT NULL DEFAULT '',
    adresse text NOT NULL DEFAULT '',
    code_postal text NOT NULL DEFAULT '',
    ville text NOT NULL DEFAULT '',
    pays text NOT NULL DEFAULT 'ES',
    telephone text NOT NULL DEFAULT '',
    email text NOT NULL DEFAULT '',
    iban text NOT NULL DEFAULT '',
    mentions text NOT NULL DEFAULT '',
    compteur_facture integer NOT NULL DEFAULT 1,
    smtp_serveur text NOT NULL DEFAULT '',
    smtp_port integer NOT NULL DEFAULT 587,
    smtp_identifiant text NOT NULL DEFAULT '',
    smtp_expediteur text NOT NULL DEFAULT '',
    jours_avertissement_defaut integer NOT NULL DEFAULT 3,
    langue_recapitulatif text NOT NULL DEFAULT 'fr',
    logo bytea,
    conditions_fr text NOT NULL DEFAULT '',
    conditions_es text NOT NULL DEFAULT '',
    conditions_en text NOT NULL DEFAULT '',
    tiers_tgss_id integer,
    tiers_hacienda_id integer,
    masque_facture text NOT NULL DEFAULT 'FAAAA-NNNN',
    numero_gestor_client integer NOT NULL DEFAULT 1,
    masque_gestor_client text NOT NULL DEFAULT 'FC-AAAA-NNNN',
    numero_gestor_fournisseur integer NOT NULL DEFAULT 1,
    masque_gestor_fournisseur text NOT NULL DEFAULT 'FF-AAAA-NNNN',
    associe_compte_courant text NOT NULL DEFAULT '',
    iban_associe_compte_courant text NOT NULL DEFAULT '',
    jours_feries text NOT NULL DEFAULT ''
);

-- role: editeur (writes), lecture (read only), chantier (site worker), assistance (support staff).
CREATE TABLE compte (
    login text PRIMARY KEY,
    client_id integer NOT NULL REFERENCES client,
    mot_de_passe text NOT NULL,     -- crypt() hash (pgcrypto, bcrypt)
    role text NOT NULL CHECK (role IN ('editeur', 'lecture', 'chantier', 'assistance')),
    salarie_id integer,             -- the employee a site worker is
    actif boolean NOT NULL DEFAULT true
);

CREATE FUNCTION client_courant() RETURNS integer LANGUAGE sql STABLE AS
    $$ SELECT client_id FROM compte WHERE login = session_user $$;
CREATE FUNCTION modules_du_client() RETURNS text[] LANGUAGE sql STABLE AS
    $$ SELECT modules FROM client WHERE id = client_courant() $$;
CREATE FUNCTION version_schema_chantier() RETURNS integer LANGUAGE sql STABLE AS
    $$ SELECT numero FROM schema_version $$;

CREATE TABLE jeton (
    jeton text PRIMARY KEY,
    login text NOT NULL REFERENCES compte ON DELETE CASCADE,
    expire_le timestamptz NOT NULL
);

CREATE TABLE connexion (
    id serial PRIMARY KEY,
    client_id integer NOT NULL REFERENCES client,
    compte text NOT NULL DEFAULT session_user,
    appli text NOT NULL,
    version text NOT NULL,
    quand timestamptz NOT NULL DEFAULT now()
);

CREATE TABLE aide_demande (
    id serial PRIMARY KEY,
    client_id integer NOT NULL REFERENCES client,
    compte text NOT NULL,
    jeton text,                     -- one-time: cleared once the relay has taken it
    creee_le timestamptz NOT NULL DEFAULT now(),
    port integer,
    terminee_le timestamptz
);

-- Fiche tables ----------------------------------------------------------------------------------

CREATE TABLE tiers (
    id serial PRIMARY KEY,
    societe_id integer NOT NULL REFERENCES societe,
    version integer NOT NULL DEFAULT 1,
    fournisseur boolean NOT NULL DEFAULT false,
    apporteur boolean NOT NULL DEFAULT false,
    particulier boolean NOT NULL DEFAULT false,
    nom text NOT NULL DEFAULT '',
    societe text NOT NULL DEFAULT '',
    numero_fiscal text NOT NULL DEFAULT '',
    email text NOT NULL DEFAULT '',
    telephone text NOT NULL DEFAULT '',
    adresse text NOT NULL DEFAULT '',
    code_postal text NOT NULL DEFAULT '',
    ville text NOT NULL DEFAULT '',
    pays text NOT NULL DEFAULT 'ES',
    iban text NOT NULL DEFAULT '',
    notes text NOT NULL DEFAULT '',
    categorie_id integer,
    langue text NOT NULL DEFAULT 'fr',
    potentiel boolean NOT NULL DEFAULT false,
    libelles_banque_oublies text NOT NULL DEFAULT ''
);

CREATE TABLE interlocuteur (
    id serial PRIMARY KEY,
    tiers_id integer NOT NULL REFERENCES tiers ON DELETE CASCADE,
    rang integer NOT NULL DEFAULT 0,
    nom text NOT NULL DEFAULT '',
    fonction text NOT NULL DEFAULT '',
    telephone text NOT NULL DEFAULT '',
    email text NOT NULL DEFAULT ''
);

CREATE TABLE document (
    id serial PRIMARY KEY,
    societe_id integer NOT NULL REFERENCES societe,
    version integer NOT NULL DEFAULT 1,
    type text NOT NULL DEFAULT 'Devis',
    sens text NOT NULL DEFAULT 'Fournisseur',
    numero text NOT NULL DEFAULT '',
    date date,
    echeance date,
    tiers_id integer NOT NULL DEFAULT 0,
    statut text NOT NULL DEFAULT 'Brouillon',
    objet text NOT NULL DEFAULT '',
    conditions text NOT NULL DEFAULT '',
    notes text NOT NULL DEFAULT '',
    devis_origine_id integer,
    total_ttc_document numeric,
    categorie_id integer,
    chantier_id integer,
    affaire_id integer,
    devis_precedent_id integer,
    langue_traduction text NOT NULL DEFAULT '',
    conditions_traduction text NOT NULL DEFAULT '',
    objet_traduction text NOT NULL DEFAULT '',
    periode_generee text NOT NULL DEFAULT '',
    recurrence_mois integer,
    recurrence_jour integer NOT NULL DEFAULT 1,
    recurrence_fin date,
    export_gestor boolean NOT NULL DEFAULT false,
    numero_gestor text,
    autres_numeros_gestor text,
    lignes jsonb NOT NULL DEFAULT '[]',           -- the lines, without their photos (ligne_photo)
    commande_ids jsonb NOT NULL DEFAULT '[]',
    photos_imprimees jsonb NOT NULL DEFAULT '[]'
);
-- A client invoice number is given once per company (23505: "ce numéro existe déjà").
CREATE UNIQUE INDEX document_numero_facture ON document (societe_id, numero)
    WHERE type = 'Facture' AND sens = 'Client' AND numero <> '';

CREATE TABLE ligne_photo (
    document_id integer NOT NULL REFERENCES document ON DELETE CASCADE,
    rang integer NOT NULL,          -- index of the line
    ordre integer NOT NULL,
    contenu bytea NOT NULL
);

CREATE TABLE commande (
    id serial PRIMARY KEY,
    societe_id integer NOT NULL REFERENCES societe,
    version integer NOT NULL DEFAULT 1,
    numero text NOT NULL DEFAULT '',
    date date,
    tiers_id integer NOT NULL DEFAULT 0,
    designation text,
    montant_ht numeric NOT NULL DEFAULT 0,
    taux_tva numeric NOT NULL DEFAULT 21,
    notes text,
    categorie_id integer,
    chantier_id integer,
    montant_ttc numeric
);

CREATE TABLE reglement (
    id serial PRIMARY KEY,
    societe_id integer NOT NULL REFERENCES societe,
    version integer NOT NULL DEFAULT 1,
    date date,
    montant numeric NOT NULL DEFAULT 0,
    mode text NOT NULL DEFAULT 'Virement',
    reference text NOT NULL DEFAULT '',
    sens text NOT NULL DEFAULT 'Fournisseur',
    tiers_id integer NOT NULL DEFAULT 0,
    facture_id integer,
    salarie_id integer,
    bulletin_id integer,
    notes text NOT NULL DEFAULT '',
    mouvement_id integer,
    commande_id integer,
    compte_courant_id integer,
    impot_id integer
);

CREATE TABLE salarie (
    id serial PRIMARY KEY,
    societe_id integer NOT NULL REFERENCES societe,
    version integer NOT NULL DEFAULT 1,
    nom text NOT NULL DEFAULT '',
    numero_fiscal text NOT NULL DEFAULT '',
    numero_securite_sociale text NOT NULL DEFAULT '',
    poste text NOT NULL DEFAULT '',
    date_entree date,
    date_sortie date,
    iban text NOT NULL DEFAULT '',
    email text NOT NULL DEFAULT '',
    telephone text NOT NULL DEFAULT '',
    adresse text NOT NULL DEFAULT '',
    code_postal text NOT NULL DEFAULT '',
    ville text NOT NULL DEFAULT '',
    notes text NOT NULL DEFAULT '',
    taux_horaire numeric NOT NULL DEFAULT 0,
    marge numeric NOT NULL DEFAULT 0,
    jours_vacances_an numeric NOT NULL DEFAULT 30,
    report_jours numeric NOT NULL DEFAULT 0,
    report_annee integer,
    langue text NOT NULL DEFAULT 'es'
);

CREATE TABLE bulletin (
    id serial PRIMARY KEY,
    societe_id integer NOT NULL REFERENCES societe,
    version integer NOT NULL DEFAULT 1,
    salarie_id integer NOT NULL DEFAULT 0,
    periode date,
    paga_extra boolean NOT NULL DEFAULT false,
    brut numeric NOT NULL DEFAULT 0,
    cotisations_salariales numeric NOT NULL DEFAULT 0,
    retenue_irpf numeric NOT NULL DEFAULT 0,
    net_a_payer numeric NOT NULL DEFAULT 0,
    cotisations_patronales numeric NOT NULL DEFAULT 0,
    notes text NOT NULL DEFAULT '',
    numero_gestor text DEFAULT '',             -- NumerosGestor.Retirer may send null
    export_gestor boolean NOT NULL DEFAULT false
);

CREATE TABLE releve_pdf (
    id serial PRIMARY KEY,
    societe_id integer NOT NULL REFERENCES societe,
    nom text NOT NULL,
    contenu bytea NOT NULL
);

CREATE TABLE mouvement_bancaire (
    id serial PRIMARY KEY,
    societe_id integer NOT NULL REFERENCES societe,
    version integer NOT NULL DEFAULT 1,
    compte text NOT NULL DEFAULT '',
    date date,
    date_valeur date,
    montant numeric NOT NULL DEFAULT 0,
    libelle text NOT NULL DEFAULT '',
    reference text NOT NULL DEFAULT '',
    cle text NOT NULL DEFAULT '',
    classement text NOT NULL DEFAULT '',
    tiers_id integer,
    reference_gestor text NOT NULL DEFAULT '',
    releve_pdf_id integer,
    releve_page integer,
    releve_haut numeric
);

CREATE TABLE compte_courant (
    id serial PRIMARY KEY,
    societe_id integer NOT NULL REFERENCES societe,
    version integer NOT NULL DEFAULT 1,
    date date,
    libelle text NOT NULL DEFAULT '',
    montant numeric NOT NULL DEFAULT 0,
    report boolean NOT NULL DEFAULT false,
    notes text NOT NULL DEFAULT '',
    numero_gestor text DEFAULT '',             -- NumerosGestor.Retirer may send null
    export_gestor boolean NOT NULL DEFAULT false,
    contrepartie text NOT NULL DEFAULT ''
);

CREATE TABLE impot (
    id serial PRIMARY KEY,
    societe_id integer NOT NULL REFERENCES societe,
    version integer NOT NULL DEFAULT 1,
    date date,
    organisme text NOT NULL DEFAULT '',
    modele text NOT NULL DEFAULT '',
    periode text NOT NULL DEFAULT '',
    libelle text NOT NULL DEFAULT '',
    montant numeric NOT NULL DEFAULT 0,
    notes text NOT NULL DEFAULT '',
    numero_gestor text DEFAULT '',             -- NumerosGestor.Retirer may send null
    export_gestor boolean NOT NULL DEFAULT false,
    calcule boolean NOT NULL DEFAULT false
);

CREATE TABLE categorie (
    id serial PRIMARY KEY,
    societe_id integer NOT NULL REFERENCES societe,
    version integer NOT NULL DEFAULT 1,
    nom text NOT NULL DEFAULT '',
    main_oeuvre boolean NOT NULL DEFAULT false
);

CREATE TABLE chantier (
    id serial PRIMARY KEY,
    societe_id integer NOT NULL REFERENCES societe,
    version integer NOT NULL DEFAULT 1,
    nom text NOT NULL DEFAULT '',
    type text NOT NULL DEFAULT 'Client',
    adresse text NOT NULL DEFAULT '',
    code_postal text NOT NULL DEFAULT '',
    ville text NOT NULL DEFAULT '',
    date_ouverture date,
    date_fermeture date,
    notes text NOT NULL DEFAULT '',
    heures_prevues numeric,
    prix_vente_prevu numeric,
    budget_prevu numeric,
    tva_recuperable boolean NOT NULL DEFAULT false,
    date_fin_reelle date,
    date_reception date,
    prix_achat numeric,
    frais_achat numeric,
    responsable_ids jsonb NOT NULL DEFAULT '[]'
);

CREATE TABLE responsable (
    id serial PRIMARY KEY,
    societe_id integer NOT NULL REFERENCES societe,
    version integer NOT NULL DEFAULT 1,
    nom text NOT NULL DEFAULT '',
    email text NOT NULL DEFAULT '',
    langue text NOT NULL DEFAULT 'fr',
    telephone text NOT NULL DEFAULT '',
    autres_emails text NOT NULL DEFAULT ''
);

CREATE TABLE origine_contact (
    id serial PRIMARY KEY,
    societe_id integer NOT NULL REFERENCES societe,
    version integer NOT NULL DEFAULT 1,
    nom text NOT NULL DEFAULT '',
    UNIQUE (societe_id, nom)
);

CREATE TABLE scenario (
    id serial PRIMARY KEY,
    societe_id integer NOT NULL REFERENCES societe,
    version integer NOT NULL DEFAULT 1,
    nom text NOT NULL DEFAULT '',
    notes text NOT NULL DEFAULT '',
    hypotheses jsonb NOT NULL DEFAULT '[]'
);

CREATE TABLE unite (
    id serial PRIMARY KEY,
    societe_id integer NOT NULL REFERENCES societe,
    version integer NOT NULL DEFAULT 1,
    nom text NOT NULL DEFAULT ''
);

CREATE TABLE corps_metier (
    id serial PRIMARY KEY,
    societe_id integer NOT NULL REFERENCES societe,
    version integer NOT NULL DEFAULT 1,
    nom text NOT NULL DEFAULT ''
);

CREATE TABLE demande_prix (
    id serial PRIMARY KEY,
    societe_id integer NOT NULL REFERENCES societe,
    version integer NOT NULL DEFAULT 1,
    affaire_id integer,
    tiers_id integer NOT NULL DEFAULT 0,
    corps_metier_id integer,
    descriptif text NOT NULL DEFAULT '',
    mots_cles text NOT NULL DEFAULT '',
    numero text NOT NULL DEFAULT '',
    date date,
    montant_ht numeric
);

CREATE TABLE affaire (
    id serial PRIMARY KEY,
    societe_id integer NOT NULL REFERENCES societe,
    version integer NOT NULL DEFAULT 1,
    numero text NOT NULL DEFAULT '',              -- given by affaire_numero() when empty
    intitule text NOT NULL DEFAULT '',
    tiers_id integer NOT NULL DEFAULT 0,
    payeur_id integer,
    etape text NOT NULL DEFAULT 'Nouvelle',
    date_creation date NOT NULL DEFAULT current_date,
    origine_id integer,
    apporteur_id integer,
    client_existant boolean NOT NULL DEFAULT false,
    adresse text NOT NULL DEFAULT '',
    code_postal text NOT NULL DEFAULT '',
    ville text NOT NULL DEFAULT '',
    chantier_id integer,
    pourcentage_reussite integer NOT NULL DEFAULT 0,
    montant_estime numeric,
    date_signature_prevue date,
    date_debut_prevue date,
    duree_semaines integer,
    date_fin_prevue date,
    date_signature date,
    montant_signe numeric,
    devis_valide_id integer,
    motif_perte text NOT NULL DEFAULT '',
    notes text NOT NULL DEFAULT '',
    intervenants jsonb NOT NULL DEFAULT '[]'
);

CREATE TABLE affaire_responsable (
    societe_id integer NOT NULL REFERENCES societe,
    affaire_id integer NOT NULL REFERENCES affaire ON DELETE CASCADE,
    responsable_id integer NOT NULL
);

CREATE TABLE affaire_etape_paiement (
    societe_id integer NOT NULL REFERENCES societe,
    affaire_id integer NOT NULL REFERENCES affaire ON DELETE CASCADE,
    rang integer NOT NULL DEFAULT 0,
    pourcentage numeric NOT NULL DEFAULT 0,
    evenement text NOT NULL DEFAULT 'Signature',
    delai_jours integer NOT NULL DEFAULT 0,
    date_prevue date
);

CREATE TABLE etape_paiement_defaut (
    societe_id integer NOT NULL REFERENCES societe ON DELETE CASCADE,
    rang integer NOT NULL DEFAULT 0,
    pourcentage numeric NOT NULL DEFAULT 0,
    evenement text NOT NULL DEFAULT 'Signature',
    delai_jours integer NOT NULL DEFAULT 0,
    date_prevue date
);

CREATE TABLE note_suivi (
    id serial PRIMARY KEY,
    societe_id integer NOT NULL REFERENCES societe,
    version integer NOT NULL DEFAULT 1,
    affaire_id integer,
    tiers_id integer,
    chantier_id integer,
    responsable_id integer,
    date date,
    texte text NOT NULL DEFAULT '',
    date_action date,
    jours_avertissement integer NOT NULL DEFAULT 0,
    cloturee boolean NOT NULL DEFAULT false,
    date_cloture date,
    averti_le timestamp,
    heure_rdv time,
    duree_rdv numeric,
    rappel_envoye_le timestamp,
    confirme_le timestamp,
    salarie_ids jsonb NOT NULL DEFAULT '[]'
);

CREATE TABLE note_responsable (
    societe_id integer NOT NULL REFERENCES societe,
    note_id integer NOT NULL REFERENCES note_suivi ON DELETE CASCADE,
    responsable_id integer NOT NULL
);

CREATE TABLE heures_chantier (
    id serial PRIMARY KEY,
    societe_id integer NOT NULL REFERENCES societe,
    version integer NOT NULL DEFAULT 1,
    chantier_id integer NOT NULL DEFAULT 0,
    salarie_id integer NOT NULL DEFAULT 0,
    date date,
    heures numeric NOT NULL DEFAULT 0,
    taux_horaire numeric NOT NULL DEFAULT 0,
    marge numeric NOT NULL DEFAULT 0,
    notes text NOT NULL DEFAULT '',
    planning_id integer
);

CREATE TABLE planning (
    id serial PRIMARY KEY,
    societe_id integer NOT NULL REFERENCES societe,
    version integer NOT NULL DEFAULT 1,
    salarie_id integer NOT NULL DEFAULT 0,
    chantier_id integer NOT NULL DEFAULT 0,
    du date NOT NULL,
    au date NOT NULL,
    heures_par_jour numeric NOT NULL DEFAULT 8,
    week_end boolean NOT NULL DEFAULT false,
    notes text NOT NULL DEFAULT ''
);

CREATE TABLE absence (
    id serial PRIMARY KEY,
    societe_id integer NOT NULL REFERENCES societe,
    version integer NOT NULL DEFAULT 1,
    salarie_id integer NOT NULL DEFAULT 0,
    type text NOT NULL DEFAULT 'Vacances',
    du date NOT NULL,
    au date NOT NULL,
    notes text NOT NULL DEFAULT ''
);

CREATE TABLE budget_chantier (
    id serial PRIMARY KEY,
    societe_id integer NOT NULL REFERENCES societe,
    version integer NOT NULL DEFAULT 1,
    chantier_id integer NOT NULL DEFAULT 0,
    categorie_id integer,
    date date,
    montant numeric NOT NULL DEFAULT 0,
    initial boolean NOT NULL DEFAULT false,
    raison text NOT NULL DEFAULT ''
);

-- Affaire numbers: the year and a counter of the company, "2025-001", given when the number is
-- empty (the program's saves and MessagesSite's INSERT alike).
CREATE FUNCTION affaire_numero() RETURNS trigger LANGUAGE plpgsql AS $$
DECLARE
    annee text := to_char(current_date, 'YYYY');
    n integer;
BEGIN
    IF NEW.numero <> '' THEN RETURN NEW; END IF;
    PERFORM pg_advisory_xact_lock(hashtext('affaire_numero'), NEW.societe_id);
    SELECT coalesce(max(substring(numero FROM '^\d{4}-(\d+)$')::integer), 0) + 1 INTO n
    FROM affaire WHERE societe_id = NEW.societe_id AND numero LIKE annee || '-%';
    NEW.numero := annee || '-' || lpad(n::text, 3, '0');
    RETURN NEW;
END $$;
CREATE TRIGGER affaire_numero BEFORE INSERT OR UPDATE ON affaire
    FOR EACH ROW EXECUTE FUNCTION affaire_numero();

-- Versions and notices on every fiche table.
DO $$
DECLARE t text;
BEGIN
    FOREACH t IN ARRAY ARRAY['societe', 'tiers', 'document', 'commande', 'reglement', 'salarie',
        'bulletin', 'mouvement_bancaire', 'compte_courant', 'impot', 'categorie', 'chantier',
        'responsable', 'origine_contact', 'scenario', 'unite', 'corps_metier', 'demande_prix',
        'affaire', 'note_suivi', 'heures_chantier', 'planning', 'absence', 'budget_chantier']
    LOOP
        EXECUTE format('CREATE TRIGGER %I BEFORE INSERT OR UPDATE ON %I FOR EACH ROW EXECUTE FUNCTION fiche_version()',
            t || '_version', t);
        EXECUTE format('CREATE TRIGGER %I AFTER INSERT OR UPDATE OR DELETE ON %I FOR EACH ROW EXECUTE FUNCTION fiche_avis(%L, %L)',
            t || '_avis', t, CASE WHEN t = 'societe' THEN 'id' ELSE 'societe_id' END, 'version');
    END LOOP;
END $$;

-- Pieces, statements, photos, balances, imports, secrets -------------------------------------

-- Attachments, named by a file name unique over all companies; the owners' PiecesJointes are
-- rebuilt from here.
CREATE TABLE piece (
    nom text PRIMARY KEY,
    societe_id integer NOT NULL REFERENCES societe,
    proprietaire_table text NOT NULL,
    proprietaire_id integer NOT NULL,
    designation text NOT NULL DEFAULT '',
    texte text NOT NULL DEFAULT '',
    contenu bytea NOT NULL,
    ajoute_le timestamptz NOT NULL DEFAULT now()
);
CREATE INDEX piece_proprietaire ON piece (proprietaire_table, proprietaire_id);

-- A fiche that still has photos cannot go: 23503 on a photo_* constraint.
CREATE TABLE photo (
    id serial PRIMARY KEY,
    societe_id integer NOT NULL REFERENCES societe,
    proprietaire text NOT NULL,     -- Affaire, Contact, Document, Chantier
    affaire_id integer CONSTRAINT photo_affaire_fkey REFERENCES affaire,
    tiers_id integer CONSTRAINT photo_tiers_fkey REFERENCES tiers,
    document_id integer CONSTRAINT photo_document_fkey REFERENCES document,
    chantier_id integer CONSTRAINT photo_chantier_fkey REFERENCES chantier,
    original bytea NOT NULL,
    format text NOT NULL DEFAULT 'jpeg',
    miniature bytea NOT NULL,
    annotation text NOT NULL DEFAULT '',
    prise_le timestamp NOT NULL,
    ajoutee_par text NOT NULL DEFAULT '',
    cle_envoi text UNIQUE,          -- replayed uploads from the offline queue
    cree_le timestamptz NOT NULL DEFAULT now()
);
CREATE TRIGGER photo_avis AFTER INSERT OR UPDATE OR DELETE ON photo
    FOR EACH ROW EXECUTE FUNCTION fiche_avis('societe_id', 'sans');

CREATE TABLE solde_bancaire (
    id serial PRIMARY KEY,
    societe_id integer NOT NULL REFERENCES societe,
    compte text NOT NULL,
    date date NOT NULL,
    solde numeric NOT NULL
);

CREATE TABLE import_email (
    id serial PRIMARY KEY,
    societe_id integer NOT NULL REFERENCES societe,
    recu_le timestamptz NOT NULL,
    essais integer NOT NULL DEFAULT 0,
    message_id text NOT NULL,
    expediteur text NOT NULL DEFAULT '',
    sujet text NOT NULL DEFAULT '',
    statut text NOT NULL DEFAULT 'en_cours',
    bilan jsonb NOT NULL DEFAULT '[]',
    vu boolean NOT NULL DEFAULT false,
    UNIQUE (societe_id, message_id)
);
CREATE TRIGGER import_email_avis AFTER INSERT OR UPDATE ON import_email
    FOR EACH ROW EXECUTE FUNCTION fiche_avis('societe_id', 'sans');

-- Write-only: never returned to a client (smtp_mot_de_passe, deepl_cle).
CREATE TABLE parametres_secrets (
    societe_id integer NOT NULL REFERENCES societe,
    cle text NOT NULL,
    valeur text NOT NULL,
    PRIMARY KEY (societe_id, cle)
);
